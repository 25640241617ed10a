/*
 * Runs a fight effect by connecting a definition to the fight's round and turn events and to the
 * events of one or more target GameObjects. Each target is wrapped in an EffectTarget, which looks
 * up the Entity, Avatar, Beast, Projectile and Spawnable components once. It then subscribes small
 * forwarding methods that pass the component back into this effect's virtual On... callbacks, so
 * subclasses override only the hooks they need. The engine calls StartEffect to subscribe
 * everything and StopEffect to undo it. Targets added or removed between those calls are
 * subscribed or unsubscribed at once, while those changed when inactive wait for the next
 * StartEffect. Helper methods let subclasses deal damage, queue spawns as fight reactions, and
 * trigger freeze frames, camera shakes and particles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Beasts;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using BeastBreaker.SpawnEffects;
using RSG;
using Vo;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
	/// <summary>
	/// Base class for an effect that runs in the fight.
	/// <br/><br/>
	/// Active Effects can apply to one or more objects, which is specified by passing
	/// a GameObject in the constructor. For example, if an ability gives the player a shield,
	/// you might want to apply an ActiveEffect for a ShieldedEffect to the player's Avatar.
	/// <br/><br/>
	/// These effects will then be able to react to events that happen to the targeted object,
	/// such as the player's Avatar receiving damage or expending their ability. They also
	/// respond to fight milestones, such as the start or end of a player turn.
	/// </summary>
	public class ActiveEffect
	{
		// accessors
		public ActiveEffectDefinition definition { get; private set; }
		/// <summary>
		/// Stays null until StartEffect stores the manager passed in. StopEffect reads it to
		/// unsubscribe, so StopEffect must only run after StartEffect.
		/// </summary>
		public FightManager fightManager { get; private set; }
		/// <summary>
		/// Holds one EffectTarget per added GameObject. The single-target accessors below read only
		/// the first entry.
		/// </summary>
		public List<EffectTarget> targets { get; private set; }
		public bool hasTarget => targets.Count > 0;
		/// <summary>
		/// Each of these returns null when there are no targets. Otherwise it returns the matching
		/// component of the first target, which is itself null when that object lacks the
		/// component.
		/// </summary>
		public EffectTarget target => hasTarget ? targets[0] : null;
		public Entity targetEntity => hasTarget ? targets[0].entity : null;
		public Avatar targetAvatar => hasTarget ? targets[0].avatar : null;
		public Beast targetBeast => hasTarget ? targets[0].beast : null;
		public Spawnable targetSpawnable => hasTarget ? targets[0].spawnable : null;
		public Projectile targetProjectile => hasTarget ? targets[0].projectile : null;

		// effect state
		public bool isActive { get; private set; }

		/// <summary>
		/// Create an Active Effect without a specific unity object as its target.
		/// <br/><br/>
		/// This is used when you know the effect will not be passed any Unity Events.
		/// An example of this is an effect applied to a projectile, where the projectile doesn't
		/// go through the normal start-able Effect flow in Fights. An example of this is
		/// in the Support Missiles ability.
		/// </summary>
		/// <param name="definition"></param>
		public ActiveEffect(ActiveEffectDefinition definition)
		{
			this.definition = definition;
			// The list is created even without a target, so hasTarget and the accessors above
			// report false or null instead of throwing.
			targets = new List<EffectTarget>();
		}

		/// <summary>
		/// Create an ActiveEffect using a definition and a target to apply the effect to.
		/// See the ShieldDefinition and ShieldEffect as an example of this.
		/// </summary>
		/// <param name="definition"></param>
		/// <param name="targetObject"></param>
		public ActiveEffect(ActiveEffectDefinition definition, UnityEngine.GameObject targetObject)
		{
			this.definition = definition;
			targets = new List<EffectTarget>();
			// The target is only wrapped here; its listeners start when StartEffect runs.
			targets.Add(new EffectTarget(this, targetObject));
		}

		//────────────────────────────────────────────────────────────────────────
		// Targeting Helper Functions
		//────────────────────────────────────────────────────────────────────────
		public void AddTarget(UnityEngine.GameObject targetObject)
		{
			EffectTarget newTarget = new EffectTarget(this, targetObject);
			targets.Add(newTarget);
			// While the effect is running, a target added later must subscribe at once, because
			// StartEffect has already walked the list. When the effect is inactive, the next
			// StartEffect subscribes it.
			if (isActive)
			{
				newTarget.StartListeners();
			}
		}

		public void RemoveTarget(UnityEngine.GameObject targetObject)
		{
			// Single throws unless exactly one target wraps this GameObject. Removing an object
			// that was never added, or one added twice, therefore fails here before anything is
			// unsubscribed.
			EffectTarget effectTarget = targets.Single(t => t.gameObject == targetObject);
			// Listeners are only removed while active, matching AddTarget, which only subscribes
			// while active.
			if (isActive)
			{
				effectTarget.StopListeners();
			}
			targets.Remove(effectTarget);
		}

		//────────────────────────────────────────────────────────────────────────
		// Internal Functions
		//────────────────────────────────────────────────────────────────────────

		/// <summary>
		/// INTERNAL FUNCTION: Part of the engine, do not call this function yourself.
		/// <br/><br/>
		/// Has the effect register itself for reacting to various effects, and then
		/// calls StartEffect().
		/// </summary>
		/// <param name="fightManager"></param>
		public void StartEffect(FightManager fightManager)
		{
			this.fightManager = fightManager;

			// These four milestone events are the only ones subscribed on the manager; every other
			// callback arrives through the targets.
			fightManager.onRoundStart += OnRoundStart;
			fightManager.onPlayerTurnStart += OnPlayerTurnStart;
			fightManager.onPlayerTurnEnd += OnPlayerTurnEnd;
			fightManager.onRoundEnd += OnRoundEnd;

			foreach (EffectTarget target in targets)
			{
				target.StartListeners();
			}

			// Set only after every current target is listening. AddTarget and RemoveTarget read it
			// to decide whether to touch a target's listeners.
			isActive = true;
		}

		/// <summary>
		/// INTERNAL FUNCTION: Part of the engine, do not call this function yourself.
		/// <br/><br/>
		/// Unregisters all of the effect's listeners.
		/// </summary>
		public void StopEffect()
		{
			isActive = false;
			// Removes the same method groups StartEffect added, so the delegates compare equal and
			// come off.
			fightManager.onRoundStart -= OnRoundStart;
			fightManager.onPlayerTurnStart -= OnPlayerTurnStart;
			fightManager.onPlayerTurnEnd -= OnPlayerTurnEnd;
			fightManager.onRoundEnd -= OnRoundEnd;

			// The targets stay in the list, so a later StartEffect subscribes them again.
			foreach (EffectTarget target in targets)
			{
				target.StopListeners();
			}
		}

		/// <summary>
		/// Gets a copy of the input string, with any Variables listed replaced with their corrent value.
		///
		///       "Dealing 30 damage for 30 seconds!"
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public string GetDisplayString(string text)
		{
			// Scans for each '[' and takes the text up to the next ']' as a variable name. It then
			// swaps every "[name]" for that variable's display string. For example, "Dealing
			// [damage] damage", where GetVariable("damage") displays 30, becomes "Dealing 30
			// damage".
			for (int i = text.IndexOf('['); i != -1; i = text.IndexOf('[', i))
			{
				// Moves past the '[' so the name starts at i, and the next search continues from
				// here.
				i++;
				// j is the name's length: the index of the closing ']' minus the start of the
				// name.
				int j = text.IndexOf(']', i) - i;
				string variableName = text.Substring(i, j);
				// Replace changes every occurrence, so a name used twice is resolved with one
				// lookup.
				text = text.Replace($"[{variableName}]", GetVariable(variableName).GetDisplayString());
			}
			return text;
		}

		/// <summary>
		/// Subclasses override this to supply values for names found by GetDisplayString. The base
		/// version only logs a warning and returns Variable.NULL, whose display string is used in
		/// place of the name.
		/// </summary>
		public virtual Variable GetVariable(string variableName)
		{
			Debug.LogWarning($"{definition.scriptName}: undefined variable '{variableName}' is not implemented.");
			return Variable.NULL;
		}

		public override string ToString()
		{
			// Also used as the label for reactions queued by Spawn.
			return $"ActiveEffect({definition.baseClass}/{definition.name})";
		}

		//────────────────────────────────────────────────────────────────────────
		// Common Reaction Callbacks
		//────────────────────────────────────────────────────────────────────────
		public virtual void OnRoundStart()
		{
		}

		/// <summary>
		/// These milestone hooks, with OnRoundStart above, are fed by the FightManager events
		/// subscribed in StartEffect. The base versions do nothing.
		/// </summary>
		public virtual void OnPlayerTurnStart()
		{
		}

		public virtual void OnPlayerTurnEnd()
		{
		}

		public virtual void OnRoundEnd()
		{
		}

		//────────────────────────────────────────────────────────────────────────
		// Ability Events
		//────────────────────────────────────────────────────────────────────────
		public virtual void OnAvatarAbilityReady(Avatar avatar, PlayerAbility ability)
		{
		}

		/// <summary>
		/// Avatar hooks fire for every target that carries an Avatar component, and that Avatar is
		/// passed in.
		/// </summary>
		public virtual void OnAvatarAbilityStart(Avatar avatar, PlayerAbility ability)
		{
		}

		public virtual void OnAvatarAbilityEnd(Avatar avatar, PlayerAbility ability)
		{
		}

		public virtual void OnAvatarAbilityUnready(Avatar avatar, PlayerAbility ability)
		{
		}

		//────────────────────────────────────────────────────────────────────────
		// Projectile Events
		//────────────────────────────────────────────────────────────────────────
		public virtual void OnProjectileStartMove(Projectile target)
		{
		}

		/// <summary>
		/// stepCount and path are passed through unchanged from the projectile's onTakeStep event.
		/// </summary>
		public virtual void OnProjectileTakeStep(Projectile target, int stepCount, MovePath path)
		{
		}

		public virtual void OnProjectileUpdate(Projectile target, MovePath path)
		{
		}

		public virtual void OnProjectileAOESpawn(Projectile target, AreaOfEffect aoe, MovePath path)
		{
		}

		public virtual void OnProjectileAOEOverlap(Projectile target, List<Entity> hitEntities, MovePath path)
		{
		}

		public virtual void OnProjectileImpact(Projectile target, ImpactRecord impact, MovePath path)
		{
		}

		public virtual void OnProjectileEndMove(Projectile target, MovePath path)
		{
		}

		//────────────────────────────────────────────────────────────────────────
		// Spawnable Events
		//────────────────────────────────────────────────────────────────────────
		public virtual void OnSpawned(Spawnable spawnable)
		{
		}

		public virtual void OnUnspawned(Spawnable spawnable)
		{
		}

		//────────────────────────────────────────────────────────────────────────
		// Entity Events
		//────────────────────────────────────────────────────────────────────────
		public virtual void OnEntityImpacted(Entity target, ImpactRecord record)
		{
		}

		public virtual void OnEntityAttacked(Entity target, AttackRecord record)
		{
		}

		public virtual void OnEntityDamaged(Entity target, DamageRecord record)
		{
		}

		public virtual void OnEntityDied(Entity target, DeathRecord record)
		{
		}

		public virtual void OnEntityResurrected(Entity target)
		{
		}

		public virtual void OnEntityTurnStart(Entity target)
		{
		}

		public virtual void OnEntityTurnEnd(Entity target)
		{
		}

		//────────────────────────────────────────────────────────────────────────
		// Beast Events
		//────────────────────────────────────────────────────────────────────────
		public virtual void OnBeastRegrowParts(Beasts.Beast beast)
		{
		}

		public virtual void OnBeastStartTurn(Beasts.Beast beast)
		{
		}

		public virtual void OnBeastPreSetup(Beasts.Beast beast)
		{
		}

		public virtual void OnBeastPostSetup(Beasts.Beast beast)
		{
		}

		public virtual void OnBeastPreResolve(Beasts.Beast beast)
		{
		}

		public virtual void OnBeastPostResolve(Beasts.Beast beast)
		{
		}

		public virtual void OnBeastEndTurn(Beasts.Beast beast)
		{
		}

		/// <summary>
		/// Beast hooks receive the target's Beast. A beast target that also has an Entity component
		/// gets the entity hooks as well, such as OnEntityDied alongside OnBeastDied.
		/// </summary>
		public virtual void OnBeastDied(Beasts.Beast beast, BeastDeathRecord record)
		{
		}

		//────────────────────────────────────────────────────────────────────────
		// Effect Helper Functions
		//────────────────────────────────────────────────────────────────────────
		/// <summary>
		/// Create an AttackRecord based off of an ImpactRecord, and applies damage to the
		/// entities in the ImpactRecord.
		/// </summary>
		/// <param name="impact"></param>
		/// <param name="amount"></param>
		/// <param name="targets"></param>
		/// <returns></returns>
		public bool Damage(ImpactRecord impact, int amount, params AttackTarget[] targets)
		{
			// Uses the entities collected in the impact record, under the same rules as the list
			// overload below.
			return Damage(impact.hitEntities, amount, targets);
		}

		public bool Damage(List<Entity> hitEntities, int amount, params AttackTarget[] targets)
		{
			// Zero damage reports false without touching any entity.
			if (amount == 0)
			{
				return false;
			}

			// Default turns on all three part kinds; otherwise only the kinds listed are hit. An
			// empty targets array leaves all three off, so nothing is damaged and false is
			// returned. For example, with targets {BeastScale} and a list holding a core and a
			// scale, only the scale is damaged and true is returned.
			bool targetCore = targets.Contains(AttackTarget.Default) || targets.Contains(AttackTarget.BeastCore);
			bool targetScale = targets.Contains(AttackTarget.Default) || targets.Contains(AttackTarget.BeastScale);
			bool targetOrgan = targets.Contains(AttackTarget.Default) || targets.Contains(AttackTarget.BeastOrgan);
			bool didDamage = false;
			// The else-if chain damages each entity at most once, checking core, then organ, then
			// scale.
			foreach (Entity entity in hitEntities)
			{
				if (targetCore && entity.isBeastCore)
				{
					// The first target's Entity is passed as the damage source, or null when the
					// effect has no targets.
					entity.Damage(amount, targetEntity);
					didDamage = true;
				}
				else if (targetOrgan && entity.isBeastOrgan)
				{
					entity.Damage(amount, targetEntity);
					didDamage = true;
				}
				else if (targetScale && entity.isBeastScale)
				{
					entity.Damage(amount, targetEntity);
					didDamage = true;
				}
			}

			// True when at least one entity was damaged.
			return didDamage;
		}

		public void Spawn(SpawnEffectValue effectValue, UnityEngine.Transform atTransform, Entity creator)
		{
			// The spawn is not done now but queued as a reaction on the FightManager singleton,
			// not on the stored fightManager, so this works before StartEffect has run.
			// atTransform and creator are captured and read when the reaction runs.
			VoSingleton<FightManager>.I.AddReaction(() => effectValue.Spawn(atTransform, creator), ToString() + ": Spawning");
		}

		public void Spawn(SpawnEffectValue effectValue, UnityEngine.Vector3 position, float angle, Entity creator)
		{
			// Queued the same way as above, with an explicit position and angle.
			VoSingleton<FightManager>.I.AddReaction(() => effectValue.Spawn(position, angle, creator), ToString() + ": Spawning");
		}

		public void FreezeFrame(float duration)
		{
			// Zero or negative durations are ignored rather than passed on to World.
			if (duration <= 0f)
			{
				return;
			}
			World.FreezeFrame(duration);
		}

		/// <summary>
		/// Returns a promise that is already resolved whether or not a shake was started, so
		/// anything chained on it runs right away.
		/// </summary>
		public IPromise Shake(ShakeDefinition shakeDef, float magnitude = 1)
		{
			if (shakeDef == null)
			{
				// A null definition starts no shake.
				return Promise.Resolved();
			}

			VoSingleton<WorldCamera>.I.shaker.Shake(shakeDef, magnitude);
			return Promise.Resolved();
		}

		public void SpawnParticles(ImpactRecord impact, UnityEngine.GameObject particles)
		{
			// The particles appear at the impact point, rotated from the impact's normal angle.
			Object.Instantiate(particles, impact.pos, impact.normalAngle.GetQuaternion());
		}
	}

	/// <summary>
	/// Binds one GameObject to one ActiveEffect. It caches the object's components and relays their
	/// events into the effect's matching virtual callbacks, adding the component as the first
	/// argument.
	/// </summary>
	public class EffectTarget
	{
		public ActiveEffect effect { get; private set; }
		public UnityEngine.GameObject gameObject { get; private set; }
		public Entity entity { get; private set; }
		public Avatar avatar { get; private set; }
		public Beast beast { get; private set; }
		public Projectile projectile { get; private set; }
		public Spawnable spawnable { get; private set; }

		public bool isEntity => entity != null;
		public bool isAvatar => avatar != null;
		public bool isBeast => beast != null;
		public bool isProjectile => projectile != null;
		public bool isSpawnable => spawnable != null;

		public EffectTarget(ActiveEffect effect, UnityEngine.GameObject gameObject)
		{
			if (gameObject == null)
			{
				Debug.LogError("Active Effects do not support null targets!");
			}
			this.effect = effect;
			this.gameObject = gameObject;
			// Each lookup is done once and any of them may be null. One object can match several
			// kinds, for example a Beast that is also an Entity, and then each kind's events are
			// subscribed.
			entity = gameObject.GetComponent<Entity>();
			avatar = gameObject.GetComponent<Avatar>();
			beast = gameObject.GetComponent<Beast>();
			projectile = gameObject.GetComponent<Projectile>();
			spawnable = gameObject.GetComponent<Spawnable>();
		}

		/// <summary>
		/// Subscribes only the component kinds found in the constructor. It is called by
		/// ActiveEffect.StartEffect, and by AddTarget while the effect is active.
		/// </summary>
		public void StartListeners()
		{
			if (isAvatar)
			{
				avatar.onAbilityReady += OnAvatarAbilityReady;
				avatar.onAbilityStart += OnAvatarAbilityStart;
				avatar.onAbilityEnd += OnAvatarAbilityEnd;
				avatar.onAbilityUnready += OnAvatarAbilityUnready;
			}

			if (isProjectile)
			{
				projectile.onStartMove += OnProjectileStartMove;
				projectile.onImpact += OnProjectileImpact;
				projectile.onTakeStep += OnProjectileTakeStep;
				projectile.onAoeSpawn += OnProjectileAOESpawn;
				projectile.onAoeOverlap += OnProjectileAOEOverlap;
				projectile.onEndMove += OnProjectileEndMove;
			}

			if (isSpawnable)
			{
				spawnable.onSpawn += OnSpawned;
				spawnable.onUnspawn += OnUnspawned;
			}

			if (isEntity)
			{
				entity.onImpacted += OnEntityImpacted;
				entity.onAttacked += OnEntityAttacked;
				entity.onDamaged += OnEntityDamaged;
				entity.onDie += OnEntityDied;
				entity.onResurrect += OnEntityResurrected;
				entity.onTurnStart += OnEntityTurnStart;
				entity.onTurnEnd += OnEntityTurnEnd;
			}

			if (isBeast)
			{
				beast.onRegrowParts += OnBeastRegrowParts;
				beast.onStartTurn += OnBeastStartTurn;
				beast.onPreSetup += OnBeastPreSetup;
				beast.onPostSetup += OnBeastPostSetup;
				beast.onPreResolve += OnBeastPreResolve;
				beast.onPostResolve += OnBeastPostResolve;
				beast.onEndTurn += OnBeastEndTurn;
				beast.onDie += OnBeastDied;
			}
		}

		/// <summary>
		/// Mirrors StartListeners kind by kind with the same handler methods, so each subscription
		/// made there is removed.
		/// </summary>
		public void StopListeners()
		{
			if (isAvatar)
			{
				avatar.onAbilityReady -= OnAvatarAbilityReady;
				avatar.onAbilityStart -= OnAvatarAbilityStart;
				avatar.onAbilityEnd -= OnAvatarAbilityEnd;
				avatar.onAbilityUnready -= OnAvatarAbilityUnready;
			}

			if (isProjectile)
			{
				projectile.onStartMove -= OnProjectileStartMove;
				projectile.onImpact -= OnProjectileImpact;
				projectile.onTakeStep -= OnProjectileTakeStep;
				projectile.onAoeSpawn -= OnProjectileAOESpawn;
				projectile.onAoeOverlap -= OnProjectileAOEOverlap;
				projectile.onEndMove -= OnProjectileEndMove;
			}

			if (isSpawnable)
			{
				spawnable.onSpawn -= OnSpawned;
				spawnable.onUnspawn -= OnUnspawned;
			}

			if (isEntity)
			{
				entity.onImpacted -= OnEntityImpacted;
				entity.onAttacked -= OnEntityAttacked;
				entity.onDamaged -= OnEntityDamaged;
				entity.onDie -= OnEntityDied;
				entity.onResurrect -= OnEntityResurrected;
				entity.onTurnStart -= OnEntityTurnStart;
				entity.onTurnEnd -= OnEntityTurnEnd;
			}

			if (isBeast)
			{
				beast.onRegrowParts -= OnBeastRegrowParts;
				beast.onStartTurn -= OnBeastStartTurn;
				beast.onPreSetup -= OnBeastPreSetup;
				beast.onPostSetup -= OnBeastPostSetup;
				beast.onPreResolve -= OnBeastPreResolve;
				beast.onPostResolve -= OnBeastPostResolve;
				beast.onEndTurn -= OnBeastEndTurn;
				beast.onDie -= OnBeastDied;
			}
		}

		//────────────────────────────────────────────────────────────────────────
		// Ability Events
		//────────────────────────────────────────────────────────────────────────
		public void OnAvatarAbilityReady(PlayerAbility ability) => effect.OnAvatarAbilityReady(avatar, ability);
		/// <summary>
		/// These handlers keep the component events' own signatures and add the cached component
		/// when calling into the effect.
		/// </summary>
		public void OnAvatarAbilityStart(PlayerAbility ability) => effect.OnAvatarAbilityStart(avatar, ability);
		public void OnAvatarAbilityEnd(PlayerAbility ability) => effect.OnAvatarAbilityEnd(avatar, ability);
		public void OnAvatarAbilityUnready(PlayerAbility ability) => effect.OnAvatarAbilityUnready(avatar, ability);


		//────────────────────────────────────────────────────────────────────────
		// Projectile Events
		//────────────────────────────────────────────────────────────────────────
		public void OnProjectileStartMove() => effect.OnProjectileStartMove(projectile);
		public void OnProjectileTakeStep(int stepCount, MovePath path) => effect.OnProjectileTakeStep(projectile, stepCount, path);
		public void OnProjectileUpdate(MovePath path) => effect.OnProjectileUpdate(projectile, path);
		public void OnProjectileImpact(ImpactRecord impact, MovePath path) => effect.OnProjectileImpact(projectile, impact, path);
		public void OnProjectileAOESpawn(AreaOfEffect aoe, MovePath path) => effect.OnProjectileAOESpawn(projectile, aoe, path);
		public void OnProjectileAOEOverlap(List<Entity> hitEntities, MovePath path) => effect.OnProjectileAOEOverlap(projectile, hitEntities, path);
		public void OnProjectileEndMove(MovePath path) => effect.OnProjectileEndMove(projectile, path);

		//────────────────────────────────────────────────────────────────────────
		// Spawnable Events
		//────────────────────────────────────────────────────────────────────────
		public void OnSpawned() => effect.OnSpawned(spawnable);
		public void OnUnspawned() => effect.OnUnspawned(spawnable);

		//────────────────────────────────────────────────────────────────────────
		// Entity Events
		//────────────────────────────────────────────────────────────────────────
		public void OnEntityImpacted(ImpactRecord record) => effect.OnEntityImpacted(entity, record);
		public void OnEntityAttacked(AttackRecord record) => effect.OnEntityAttacked(entity, record);
		public void OnEntityDamaged(DamageRecord record) => effect.OnEntityDamaged(entity, record);
		public void OnEntityDied(DeathRecord record) => effect.OnEntityDied(entity, record);
		public void OnEntityResurrected() => effect.OnEntityResurrected(entity);
		public void OnEntityTurnStart() => effect.OnEntityTurnStart(entity);
		public void OnEntityTurnEnd() => effect.OnEntityTurnEnd(entity);

		public void OnBeastRegrowParts() => effect.OnBeastRegrowParts(beast);

		//────────────────────────────────────────────────────────────────────────
		// Beast Events
		//────────────────────────────────────────────────────────────────────────
		public void OnBeastStartTurn() => effect.OnBeastStartTurn(beast);
		public void OnBeastPreSetup() => effect.OnBeastPreSetup(beast);
		public void OnBeastPostSetup() => effect.OnBeastPostSetup(beast);
		public void OnBeastPreResolve() => effect.OnBeastPreResolve(beast);
		public void OnBeastPostResolve() => effect.OnBeastPostResolve(beast);
		public void OnBeastEndTurn() => effect.OnBeastEndTurn(beast);
		public void OnBeastDied(BeastDeathRecord record) => effect.OnBeastDied(beast, record);
	}

}
