/*
 * Enemy that wanders around its spawn point, fights the player and drops loot. Update runs a
 * three-state machine: Walking moves toward nextPosition, Waiting idles inside the WaitThenMove
 * coroutine, and Fighting chases the target and attacks on a cooldown. Perform takes player clicks
 * and thrown items and sends them to fleeing, a tagged side effect or a hit. Hits lower health
 * through Damage, and death or flight disables the collider and destroys the object two seconds
 * later. SetInCombat keeps the animator flag and the target's aggro list in step with the Fighting
 * state.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Events;

public class Enemy : Interactable {
	public enum State {
		Waiting,
		Walking,
		Fighting,
	}

    public const float ATTACK_RANGE = 3.0f;

    /// <summary>
    /// Changed through SetState, except in WaitThenMove, which writes it directly and leaves the
    /// Walking animator flag untouched.
    /// </summary>
    State state = State.Waiting;

    public int health;
	public int damage;
	public string fleeTag;
    public float attackSpeed = 1.0f;
    public UnityEvent onDeath;

	/// <summary>
	/// Seconds until the next attack. It counts down only while Fighting and resets to attackSpeed
	/// after each attack.
	/// </summary>
	float attackCooldown = 0;
    /// <summary>
    /// False for about one second after a hit the enemy survives (see CounterAttack); while false,
    /// Perform lets clicks pass without hitting.
    /// </summary>
    bool attackable = true;

	public string failMessage;

	public Animator enemyAnimator;

	public float speed;
	public float wanderRadius;

	public float minWaitTime;
 	public float maxWaitTime;

	Vector3 startPoint;
	Vector3 nextPosition;

    public AudioClip alertSound;
    public AudioClip attackSound;
    public AudioClip hurtSound;
    public AudioClip dieSound;

	/// <summary>
	/// Interacter being fought. SetTarget sets it when the player hits this enemy, and it is told
	/// of every combat change, death or flight.
	/// </summary>
	Interacter target = null;
	bool attackedTarget;

	/// <summary>
	/// Records the spawn point as the wander centre and walks to the first destination chosen
	/// here; from there it wanders through WaitThenMove.
	/// </summary>
	public void Start() {
		SetHealth(health);
		// DeathThroes clears this, so a dying or fleeing enemy stops attacking.
		willAttack = true;
		attackCooldown = 0.0f;
		startPoint = transform.position;
		SetState(State.Walking);
		DecideNextPoint();
	}

	public void EnterCombat() {
		SetInCombat(true);
	}
	public void LeaveCombat() {
		SetInCombat(false);
	}

	public void SetInCombat(bool inCombat) {
        // The alert sound plays only on the change into Fighting, not on repeat calls while
        // already fighting.
        if (state != State.Fighting && inCombat) {
            Interacter.PlaySound(alertSound);
        }

        if (inCombat) {
            SetState(State.Fighting);
        }
        else if (state == State.Fighting) {
            // Leaving combat matters only when actually fighting; the enemy then idles and resumes
            // wandering.
            SetState(State.Waiting);
            StartCoroutine(WaitThenMove());
        }

        enemyAnimator.SetBool("InCombat", inCombat);

        if (target != null) {
            if (inCombat) {
                target.Engage(this);
            }
            else {
                target.Disengage(this);
            }
        }
    }

	public bool IsInCombat() {
		return state == State.Fighting;
	}

	public void SetHealth(int health) {
		this.health = health;
	}

	[HideInInspector]
	public bool willAttack;

	public void HitWith(Item item, Interacter user) {
		// Unarmed hits deal 1 damage.
		int damage = 1;
		if (item != null) {
			damage = item.GetWeaponDamage();
		}
		Damage(damage);

		if (health <= 0) {
            // Only the first matching entry drops, so at most one item falls. An entry matches
            // when its dropTag is empty or the hitting item carries it. With no item, only
            // empty-tag entries can match. A non-empty itemTemplate is built from ItemDatabase;
            // otherwise the stored item is cloned.
            foreach (var loot in lootTable) {
                if ((item != null && item.HasTag(loot.dropTag)) || loot.dropTag == "") {
                    var output = loot.itemTemplate != null && loot.itemTemplate != "" ? ItemDatabase.MakeItem(loot.itemTemplate) : loot.item.Clone();
                    DropItem(output);
                    break;
                }
            }
		}
	}

	public void DropItem(Item item) {
		// Spawns the "Dropped Item" prefab from Resources at the enemy's position.
		var spawnedItem = (UnityEngine.Object.Instantiate(Resources.Load("Dropped Item"), transform.position, Quaternion.identity) as GameObject);
		spawnedItem.GetComponent<DroppedItem>().SetItem(item.Clone());
	}

	public void Damage(int amount) {
		SetHealth(health - amount);
		enemyAnimator.SetTrigger("Hurt");
		if (health <= 0) {
			Die();
		}
        else {
            Interacter.PlaySound(hurtSound);
        }
    }

	public void Die() {
        onDeath.Invoke();
		enemyAnimator.SetTrigger("Die");
		// With the collider disabled, the enemy gets no more raycast hits or thrown-item
		// collisions.
		GetComponent<Collider>().enabled = false;
		// The body stays for two seconds while the death animation plays.
		StartCoroutine(DeathThroes(2.0f));
        Interacter.PlaySound(dieSound);

        if (target != null) {
            target.Disengage(this);
        }
    }

	public void Flee() {
        Interacter.PlaySound(alertSound);
		enemyAnimator.SetTrigger("Flee");
		GetComponent<Collider>().enabled = false;
		StartCoroutine(DeathThroes(2.0f));

        if (target != null) {
            target.Disengage(this);
        }
    }

	/// <summary>
	/// Stops attacks at once, then destroys the whole GameObject after timer seconds of frame time.
	/// </summary>
	IEnumerator DeathThroes(float timer) {
		willAttack = false;
		while (timer > 0.0f) {
			timer -= Time.deltaTime;
			yield return null;
		}
		Destroy(gameObject);
	}

	public void SetTarget(Interacter interacter) {
		target = interacter;
	}

	public void Attack(Interacter target) {
		EnterCombat();
		target.Hurt(damage);
        enemyAnimator.SetTrigger("Attack");
        Interacter.PlaySound(attackSound);
	}

    /// <summary>
    /// Deals no damage. It keeps attackable false through two half-second waits, about one second
    /// in all.
    /// </summary>
    IEnumerator CounterAttack(Interacter target) {
        attackable = false;
        float t = 0.5f;
        while (t > 0.0f) {
            t -= Time.deltaTime;
            yield return 0;
        }
        t = 0.5f;
        while (t > 0.0f) {
            t -= Time.deltaTime;
            yield return null;
        }
        attackable = true;
    }

    [System.Serializable]
    public class SideEffect {
        public string tag;
        public bool destroyItem;
        public UnityEvent result;
    }

    [System.Serializable]
    public class Loot {
        public string dropTag;
        public Item item;
        public string itemTemplate;
    }

    /// <summary>
    /// Checks run in order: flee tag, then side effects, then a hit. The first one that applies
    /// ends the call. With nothing held, the player's weapon is thrown instead, as a held throw.
    /// </summary>
    public override void Perform(InteractionContext context) {
		if (context.heldItem != null) {
            if (context.heldItem.HasTag(fleeTag)) {
                Flee();
                context.DestroyItem();
                return;
            }
            // Only the first side effect whose tag the item carries runs.
            foreach (var effect in sideEffects) {
                if (context.heldItem.HasTag(effect.tag)) {
                    if (effect.destroyItem) {
                        context.DestroyItem();
                    }
                    effect.result.Invoke();
                    return;
                }
            }

            if (attackable) {
                EnterCombat();
                SetTarget(context.interacter);
                // A thrown item hits with its own stats. A click hits with the equipped weapon,
                // not the item in hand.
                var item = context.chuckedThing != null ? context.chuckedThing.GetItem() : context.interacter.GetWeapon();
                HitWith(item, context.interacter);
                if (item != null) {
                    Interacter.PlaySound(item.attackSound);
                }
                else {
                    Interacter.PlaySound(Interacter.instance.punchSound);
                }
                // Only melee clicks play the player's weapon swing.
                if (context.chuckedThing == null) {
                    context.interacter.Attack(this, context.interacter.GetWeapon());
                }
                // The window that blocks further hits opens only if the enemy survived.
                if (health > 0) {
                    StartCoroutine(CounterAttack(context.interacter));
                }
            }
        }
		else {
			context.interacter.ThrowItem(context.interacter.GetWeapon(), true);
		}
	}

    public SideEffect[] sideEffects;

    public Loot[] lootTable;

    void SetState(State state) {
        this.state = state;

        if (state == State.Walking) {
			enemyAnimator.SetBool("Walking", true);
		}
		else {
			enemyAnimator.SetBool("Walking", false);
		}
    }

	/// <summary>
	/// Sends the enemy to a given point. On arrival it waits and wanders as usual.
	/// </summary>
	public void SetNextPosition(Vector3 position) {
		nextPosition = position;
		SetState(State.Walking);
	}

	void Update() {
		if (state == State.Walking) {
			MoveTowards(nextPosition);
            // Arrival is judged on horizontal distance within 0.1 units, so height differences
            // can't stall the enemy.
            if (GetFlatDistance(nextPosition) < 0.1) {
                SetState(State.Waiting);
                StartCoroutine(WaitThenMove());
            }
        }
		else if (state == State.Fighting && target != null) {
			attackCooldown -= Time.deltaTime;
			// Range uses full 3D distance, unlike the flat arrival check. Within 3 units the enemy
			// stands still and attacks whenever the cooldown has run out. Beyond that it chases
			// the target's current position.
			if ((transform.position - target.transform.position).magnitude < ATTACK_RANGE) {
				enemyAnimator.SetBool("Walking", false);
				if (attackCooldown <= 0.0f && willAttack) {
					Attack(target);
					attackCooldown = attackSpeed;
				}
			}
			else {
				enemyAnimator.SetBool("Walking", true);
				MoveTowards(target.transform.position);
			}
        }
	}

	private void MoveTowards(Vector3 position) {
		var charController = GetComponent<CharacterController>();
		// An enemy without an enabled CharacterController doesn't move.
		if (charController == null || !charController.enabled) {
			return;
		}
        Vector3 direction = (position - transform.position).normalized;
        // Y is zeroed after normalizing, so a target above or below slows the move. For example,
        // (0.6, 0.8, 0) becomes (0.6, 0, 0), which is 60% of speed. SimpleMove takes units per
        // second and applies gravity itself.
        direction.y = 0;
        charController.SimpleMove(direction * speed);
    }

	private float GetFlatDistance(Vector3 position) {
		Vector3 delta = transform.position - position;
		delta.y = 0;
		return delta.magnitude;
	}

	private void DecideNextPoint() {
		// Zeroing y of a random point in the unit sphere gives a point in the unit disc. Scaled by
		// wanderRadius, it lands within that radius of startPoint.
		Vector3 offset = UnityEngine.Random.insideUnitSphere;
		offset.y = 0;
		nextPosition = startPoint + offset * wanderRadius;
	}

	IEnumerator WaitThenMove() {
		state = State.Waiting;
		float t = 1.0f;
		// Picks a random wait between minWaitTime and maxWaitTime seconds, floored at 0.001 so the
		// division below stays finite. For example, min 2, max 4 and value 0.5 give 3, so t falls
		// from 1 to 0 over about 3 seconds.
		float waitLength = (minWaitTime + UnityEngine.Random.value * (maxWaitTime - minWaitTime));
		waitLength = Mathf.Max(waitLength, 0.001f);
		while (t > 0.0f) {
			t -= Time.deltaTime / waitLength;
			yield return null;
		}
		DecideNextPoint();
		// Combat may have started during the wait, so walking resumes only if the enemy is still
		// Waiting.
		if (state == State.Waiting) {
			SetState(State.Walking);
		}
	}
}
