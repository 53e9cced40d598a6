/*
 * Runs an airborne four-shot barrage as a character entity state. Entering lifts the character,
 * suspends gravity and prepares a shared projectile prefab whose impact explosion spawns a
 * damage-over-time pillar. FixedUpdate then fires one projectile from each of four muzzles at
 * staggered offsets after a one-second wind-up; OnEnter picks those offsets from one of two
 * randomly chosen orders. A per-muzzle flag keeps each shot to a single firing, and the state
 * returns to main only after all four flags are set and the full duration has passed. OnExit
 * reverses the anti-gravity count and removes any charge effect still alive, so it must stay
 * paired with OnEnter.
 */
using System;
using EntityStates;
using EntityStates.LunarWisp;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using EntityStates.BrotherMonster;

namespace LunarChimera
{
    public class LunarAltSpecial : BaseState
    {
        /// <summary>
        /// Total length of the state in seconds, set in OnEnter as the wind-up plus the
        /// attack-speed-scaled firing window.
        /// </summary>
        private float duration;
        /// <summary>
        /// Fixed wind-up before the first shot; every charge offset below is measured from its end.
        /// </summary>
        private float startDuration = 1f;
        /// <summary>
        /// Firing window; OnEnter divides it by attack speed, so it only holds its final value
        /// after that call.
        /// </summary>
        private float fireDuration = 2f;
        /// <summary>
        /// Per-hit damage coefficient, read from config when the state object is constructed and
        /// multiplied by the body's damage stat when firing.
        /// </summary>
        private float baseDamage = 2f * LunarChimera.configSpecialDamage.Value;
        /// <summary>
        /// Config selector for the debuff. OnEnter compares it against whole numbers, so any other
        /// value, including a fractional one, falls to the final branch.
        /// </summary>
        private float debuffID = LunarChimera.configSpecialDebuff.Value;
        /// <summary>
        /// Damage coefficient handed to the impact explosion's child pillar.
        /// </summary>
        private float dotDamage = 0.5f;
        /// <summary>
        /// Offsets into the firing window at which each muzzle fires, one per muzzle.
        /// </summary>
        private float chargeDurationLT;
        private float chargeDurationRT;
        private float chargeDurationLB;
        private float chargeDurationRB;
        /// <summary>
        /// Set once a muzzle has fired; they keep each shot to one firing and gate the exit.
        /// </summary>
        private bool hasFiredLT = false;
        private bool hasFiredRT = false;
        private bool hasFiredLB = false;
        private bool hasFiredRB = false;
        /// <summary>
        /// Static prefab clones shared by every instance of this state, created on first entry and
        /// reconfigured on every entry.
        /// </summary>
        private static GameObject myProjectile;
        private static GameObject myPillar;
        /// <summary>
        /// Per-instance charge visuals parented to the muzzles, destroyed when their muzzle fires
        /// or on exit.
        /// </summary>
        private GameObject chargeEffectLT;
        private GameObject chargeEffectRT;
        private GameObject chargeEffectLB;
        private GameObject chargeEffectRB;
        /// <summary>
        /// Damage type resolved from the debuff selector in OnEnter.
        /// </summary>
        private DamageType debuffType;
        /// <summary>
        /// Camera easing term; starts at 10 and decays every frame in Update.
        /// </summary>
        private float camOffset = 10f;

        public override void OnEnter()
        {
            base.OnEnter();

            // Maps the selector to a damage type: 0 adds no effect, 1 to 6 give the commented
            // debuffs, and any other value falls back to Freeze2s, the same as 1.
            if (debuffID == 0)
            {
                debuffType = DamageType.Generic;
            }
            else if (debuffID == 1)
            {
                debuffType = DamageType.Freeze2s; // Frost
            }
            else if (debuffID == 2)
            {
                debuffType = DamageType.BleedOnHit; // Bleed
            }
            else if (debuffID == 3)
            {
                debuffType = DamageType.Shock5s; // Shock
            }
            else if (debuffID == 4)
            {
                debuffType = DamageType.WeakOnHit; // Fracture
            }
            else if (debuffID == 5)
            {
                debuffType = DamageType.CrippleOnHit;  // Cripple
            }
            else if (debuffID == 6)
            {
                debuffType = DamageType.SlowOnHit;   // Slow
            }
            else
            {
                debuffType = DamageType.Freeze2s;
            }

            // Attack speed shortens only the firing window. At attack speed 2 the window is 1 s
            // and the whole state lasts 2 s instead of 3 s.
            fireDuration /= attackSpeedStat;
            duration = startDuration + fireDuration;
            // Coin flip between two firing orders; either way the offsets are 0, .33, .66 and .99
            // of the window.
            if (UnityEngine.Random.Range(0f, 1f) < .5f)
            {
                // Order LT, RT, LB, RB. At attack speed 1 the shots come at 1.0, 1.66, 2.32 and
                // 2.98 s, inside the 3 s duration.
                chargeDurationLT = fireDuration * 0f;
                chargeDurationRT = fireDuration * .33f;
                chargeDurationLB = fireDuration * .66f;
                // The .99 factor places the last shot just before the window ends rather than
                // exactly on it.
                chargeDurationRB = fireDuration * (3 / 3f - .01f);
            }
            else
            {
                // Mirrored order RT, LT, RB, LB with the same offsets.
                chargeDurationLT = fireDuration * .33f;
                chargeDurationRT = fireDuration * (0 / 3f);
                chargeDurationLB = fireDuration * (3 / 3f - .01f);
                chargeDurationRB = fireDuration * .66f;
            }
            // Keeps the character in aim mode for 4 s, which covers the whole 3 s state at attack
            // speed 1.
            StartAimMode(4f);
            // Leaves the ground at 80 upward; FixedUpdate damps this each tick so the rise levels
            // off.
            this.characterMotor.Motor.ForceUnground();
            this.characterMotor.velocity.y = 80f;
            CharacterGravityParameters characterGravityParameters = base.characterMotor.gravityParameters;
            // A raised channeled anti-gravity count holds off gravity while the state runs, and
            // OnExit decrements it. The parameters are read, changed and written back as a whole,
            // and the increment and decrement must stay paired or the count drifts.
            characterGravityParameters.channeledAntiGravityGranterCount++;
            base.characterMotor.gravityParameters = characterGravityParameters;

            // The clones are made once and kept in the static fields. The collider is halved only
            // inside this block, so later entries do not shrink it again.
            if (!myProjectile)
            {
                myProjectile = PrefabAPI.InstantiateClone(SeekingBomb.projectilePrefab, "Prefabs/Custom/LunarWispBall");
                myPillar = PrefabAPI.InstantiateClone(WeaponSlam.pillarProjectilePrefab, "Prefabs/Custom/FirePillar");
                myProjectile.GetComponent<SphereCollider>().radius *= .5f;
            }
            // Everything from here on rewrites the shared prefab on each entry, so the latest
            // config applies to all later shots. BypassBlock is always added to the debuff.
            myProjectile.GetComponent<ProjectileDamage>().damageType = debuffType | DamageType.BypassBlock;
            ProjectileImpactExplosion impactExplosion = myProjectile.GetComponent<ProjectileImpactExplosion>();
            // Impact blast deals full damage across a radius of 12 and spawns one child pillar at
            // the dotDamage coefficient of the parent's damage.
            impactExplosion.falloffModel = BlastAttack.FalloffModel.None;
            impactExplosion.blastRadius = 12f;
            impactExplosion.fireChildren = true;
            impactExplosion.childrenCount = 1;
            impactExplosion.childrenDamageCoefficient = dotDamage;
            impactExplosion.childrenProjectilePrefab = myPillar;
            // Zero rotation speed keeps the seeking component from turning the projectile, so it
            // flies along the aim it was launched with.
            myProjectile.GetComponent<ProjectileSteerTowardTarget>().rotationSpeed = 0f;
            myProjectile.GetComponent<ProjectileSimple>().velocity = 90f;
            myProjectile.GetComponent<ProjectileSimple>().enableVelocityOverLifetime = true;
            // The speed multiplier falls linearly from 1 at launch to .1 at half a second, so a
            // shot starts at 90 and slows to 9 by then.
            myProjectile.GetComponent<ProjectileSimple>().velocityOverLifetime = AnimationCurve.Linear(0f, 1f, .5f, .1f);
            // Pillar hits carry the same debuff but are NonLethal.
            myPillar.GetComponent<ProjectileDamage>().damageType = debuffType | DamageType.NonLethal;
            // Pillar tuning: ground alignment reaches up to 1000 units, and the damage zone lasts
            // 10 s without pushing targets.
            myPillar.GetComponent<AlignToNormal>().maxDistance = 1000f;
            myPillar.GetComponent<ProjectileDotZone>().lifetime = 10f;
            myPillar.GetComponent<ProjectileDotZone>().forceVector = Vector3.zero;

            Util.PlaySound(this.sfxLocator.barkSound, base.gameObject);
            // Spin-up sound playback is scaled by attack speed, as are the per-shot sounds in
            // FixedUpdate.
            Util.PlayScaledSound(SeekingBomb.spinUpSoundString, base.gameObject, 1f * this.attackSpeedStat);

            ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();

            Transform leftMuzzleLT = component.FindChild("MuzzleLT");
            Transform rightMuzzleRT = component.FindChild("MuzzleRT");
            Transform leftMuzzleLB = component.FindChild("MuzzleLB");
            Transform rightMuzzleRB = component.FindChild("MuzzleRB");
            // One charge effect per muzzle, given a random rotation and then parented so it
            // follows the muzzle.
            chargeEffectLT = UnityEngine.Object.Instantiate<GameObject>(SeekingBomb.chargingEffectPrefab, leftMuzzleLT.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
            chargeEffectRT = UnityEngine.Object.Instantiate<GameObject>(SeekingBomb.chargingEffectPrefab, rightMuzzleRT.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
            chargeEffectLB = UnityEngine.Object.Instantiate<GameObject>(SeekingBomb.chargingEffectPrefab, leftMuzzleLB.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
            chargeEffectRB = UnityEngine.Object.Instantiate<GameObject>(SeekingBomb.chargingEffectPrefab, rightMuzzleRB.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
            chargeEffectLT.transform.parent = leftMuzzleLT;
            chargeEffectRT.transform.parent = rightMuzzleRT;
            chargeEffectLB.transform.parent = leftMuzzleLB;
            chargeEffectRB.transform.parent = rightMuzzleRB;
            // Each effect is stretched to last the wind-up plus its muzzle's offset, so it ends
            // about when that muzzle fires.
            chargeEffectLT.GetComponent<ScaleParticleSystemDuration>().newDuration = startDuration + chargeDurationLT;
            chargeEffectRT.GetComponent<ScaleParticleSystemDuration>().newDuration = startDuration + chargeDurationRT;
            chargeEffectLB.GetComponent<ScaleParticleSystemDuration>().newDuration = startDuration + chargeDurationLB;
            chargeEffectRB.GetComponent<ScaleParticleSystemDuration>().newDuration = startDuration + chargeDurationRB;
            // The charge gesture is timed to the smallest of the four offsets, which belongs to
            // the first muzzle to fire.
            base.PlayCrossfade("Gesture, Additive", "ChargeTwinShot", "TwinShot.playbackRate", Math.Min(Math.Min(chargeDurationLT, chargeDurationRT), Math.Min(chargeDurationLB, chargeDurationRB)), 0.1f);
        }

        public override void Update()
        {
            base.Update();
            // The camera eases from y 0, z -14 toward y 5, z -9 as camOffset decays. After 14
            // frames camOffset is about 4.88, giving y about 2.56 and z about -11.44.
            cameraTargetParams.idealLocalCameraPos.y = (-10f + camOffset) * -.5f;
            cameraTargetParams.idealLocalCameraPos.z = -14f + (-10f + camOffset) * -.5f;
            // Decay happens per rendered frame, so the easing speed follows the frame rate.
            camOffset *= .95f;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            
            // Damps vertical speed by 10% each fixed tick, so the 80 launch speed halves in about
            // 7 ticks.
            characterMotor.velocity.y *= .9f;
            // Each muzzle block fires once fixedAge passes the wind-up plus its offset. Because
            // these are separate ifs, one tick can fire several shots if it crosses several
            // thresholds.
            if (fixedAge > startDuration + chargeDurationLT && !hasFiredLT)
            {
                hasFiredLT = true;
                if (chargeEffectLT)
                {
                    EntityState.Destroy(chargeEffectLT);
                }
                Util.PlayScaledSound(SeekingBomb.spinDownSoundString, base.gameObject, 1f * this.attackSpeedStat);
                Util.PlayScaledSound(SeekingBomb.fireBombSoundString, base.gameObject, 1f * this.attackSpeedStat);
                ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
                GameObject muzzle = component.FindChild("MuzzleLT").gameObject;
                // Crit is rolled on every instance, but only the authority uses it.
                var isCrit = RollCrit();
                // Only the authority spawns the projectile; sounds, effect removal and the
                // animation happen everywhere.
                if (base.isAuthority)
                {
                    FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
                    fireProjectileInfo.projectilePrefab = myProjectile;
                    // The spawn point is pushed 4 units along the aim ray from the muzzle, and the
                    // shot faces the aim direction, not the muzzle's own facing.
                    fireProjectileInfo.position = muzzle.transform.position + base.GetAimRay().direction * 4f;
                    fireProjectileInfo.rotation = Quaternion.LookRotation(base.GetAimRay().direction);
                    fireProjectileInfo.owner = base.gameObject;
                    // Damage is the damage stat times baseDamage. With a config value of 1, each
                    // impact deals twice the damage stat before the pillar's share.
                    fireProjectileInfo.damage = this.damageStat * this.baseDamage;
                    fireProjectileInfo.force = 500f;
                    fireProjectileInfo.crit = isCrit;
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo);
                }
                // The fire gesture uses the whole state duration as its playback length.
                PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", this.duration);
            }
            // Same firing sequence for the right-top muzzle.
            if (fixedAge > startDuration + chargeDurationRT && !hasFiredRT)
            {
                hasFiredRT = true;
                if (chargeEffectRT)
                {
                    EntityState.Destroy(chargeEffectRT);
                }
                Util.PlayScaledSound(SeekingBomb.spinDownSoundString, base.gameObject, 1f * this.attackSpeedStat);
                Util.PlayScaledSound(SeekingBomb.fireBombSoundString, base.gameObject, 1f * this.attackSpeedStat);
                ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
                GameObject muzzle = component.FindChild("MuzzleRT").gameObject;
                var isCrit = RollCrit();
                if (base.isAuthority)
                {
                    FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
                    fireProjectileInfo.projectilePrefab = myProjectile;
                    fireProjectileInfo.position = muzzle.transform.position + base.GetAimRay().direction * 4f;
                    fireProjectileInfo.rotation = Quaternion.LookRotation(base.GetAimRay().direction);
                    fireProjectileInfo.owner = base.gameObject;
                    fireProjectileInfo.damage = this.damageStat * this.baseDamage;
                    fireProjectileInfo.force = 500f;
                    fireProjectileInfo.crit = isCrit;
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo);
                }
                PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", this.duration);
            }
            // Same firing sequence for the left-bottom muzzle.
            if (fixedAge > startDuration + chargeDurationLB && !hasFiredLB)
            {
                hasFiredLB = true;
                if (chargeEffectLB)
                {
                    EntityState.Destroy(chargeEffectLB);
                }
                Util.PlayScaledSound(SeekingBomb.spinDownSoundString, base.gameObject, 1f * this.attackSpeedStat);
                Util.PlayScaledSound(SeekingBomb.fireBombSoundString, base.gameObject, 1f * this.attackSpeedStat);
                ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
                GameObject muzzle = component.FindChild("MuzzleLB").gameObject;
                var isCrit = RollCrit();
                if (base.isAuthority)
                {
                    FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
                    fireProjectileInfo.projectilePrefab = myProjectile;
                    fireProjectileInfo.position = muzzle.transform.position + base.GetAimRay().direction * 4f;
                    fireProjectileInfo.rotation = Quaternion.LookRotation(base.GetAimRay().direction);
                    fireProjectileInfo.owner = base.gameObject;
                    fireProjectileInfo.damage = this.damageStat * this.baseDamage;
                    fireProjectileInfo.force = 500f;
                    fireProjectileInfo.crit = isCrit;
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo);
                }
                PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", this.duration);
            }
            // Same firing sequence for the right-bottom muzzle.
            if (fixedAge > startDuration + chargeDurationRB && !hasFiredRB)
            {
                hasFiredRB = true;
                if (chargeEffectRB)
                {
                    EntityState.Destroy(chargeEffectRB);
                }
                Util.PlayScaledSound(SeekingBomb.spinDownSoundString, base.gameObject, 1f * this.attackSpeedStat);
                Util.PlayScaledSound(SeekingBomb.fireBombSoundString, base.gameObject, 1f * this.attackSpeedStat);
                ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
                GameObject muzzle = component.FindChild("MuzzleRB").gameObject;
                var isCrit = RollCrit();
                if (base.isAuthority)
                {
                    FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
                    fireProjectileInfo.projectilePrefab = myProjectile;
                    fireProjectileInfo.position = muzzle.transform.position + base.GetAimRay().direction * 4f;
                    fireProjectileInfo.rotation = Quaternion.LookRotation(base.GetAimRay().direction);
                    fireProjectileInfo.owner = base.gameObject;
                    fireProjectileInfo.damage = this.damageStat * this.baseDamage;
                    fireProjectileInfo.force = 500f;
                    fireProjectileInfo.crit = isCrit;
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo);
                }
                PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", this.duration);
            }
            // Only the authority leaves, and only after the full duration has passed and all four
            // shots are out. The last shot comes at .99 of the window, so this normally opens
            // right at duration.
            if (isAuthority && fixedAge >= this.duration && hasFiredLT && hasFiredRT && hasFiredLB && hasFiredRB)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // Reverses the anti-gravity increment from OnEnter.
            CharacterGravityParameters characterGravityParameters = base.characterMotor.gravityParameters;
            characterGravityParameters.channeledAntiGravityGranterCount--;
            base.characterMotor.gravityParameters = characterGravityParameters;
            // Charge effects still alive here belong to muzzles that never fired because the state
            // ended early.
            if (chargeEffectLT)
            {
                EntityState.Destroy(chargeEffectLT);
            }
            if (chargeEffectRT)
            {
                EntityState.Destroy(chargeEffectRT);
            }
            if (chargeEffectLB)
            {
                EntityState.Destroy(chargeEffectLB);
            }
            if (chargeEffectRB)
            {
                EntityState.Destroy(chargeEffectRB);
            }
            base.OnExit();
        }

        /// <summary>
        /// Only interrupts at Stun priority or above can cancel the barrage.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Stun;
        }

    }
}
