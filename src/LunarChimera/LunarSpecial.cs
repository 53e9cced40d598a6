/*
 * Performs a large leap that ends in a ground slam and a ring of shockwaves. The character jumps
 * at 5% of the attack-speed-scaled duration and dives at 75%. On landing, the authority fires a
 * freezing, stunning blast with a radius of 18 and 16 wave projectiles spread evenly around the
 * landing point. Phase flags keep each step to a single run, in order. The state ends one
 * attack-speed-scaled second after landing or at a 10 s cap, and OnExit undoes the fall damage
 * flag and the walk speed lock.
 */
using EntityStates;
using EntityStates.BrotherMonster;
using EntityStates.LunarGolem;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace LunarChimera
{
    public class LunarSpecial : BaseState
    {
        private float duration;
        private float totalDuration = 1.5f;
        private float maxDuration = 10f;
        private bool hasJumped = false;
        private bool startedFall = false;
        private bool hasLanded = false;
        private float adjustedDuration = 0;
        private float postLandDuration = 1f;
        private static GameObject myProjectile;

        public override void OnEnter()
        {
            base.OnEnter();

            // At attack speed 1 the jump starts at .075 s and the dive at 1.125 s.
            duration = totalDuration / attackSpeedStat;

            // The wave prefab is cloned once into a static field, and its damage type and 1.5 s
            // lifetime are set only at that first creation.
            if (!myProjectile)
            {
                myProjectile = PrefabAPI.InstantiateClone(WeaponSlam.waveProjectilePrefab, "Prefabs/Custom/MoonWave");
                myProjectile.GetComponent<ProjectileDamage>().damageType = DamageType.Freeze2s | DamageType.Stun1s | DamageType.BypassBlock;
                myProjectile.GetComponent<ProjectileCharacterController>().lifetime = 1.5f;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (fixedAge >= duration * .05f && !hasJumped)
            {
                hasJumped = true;
                // Sprinting is switched on for the leap and off again on landing.
                characterBody.isSprinting = true;
                EffectManager.SimpleEffect(BaseSlideState.slideEffectPrefab, base.characterBody.corePosition, Quaternion.LookRotation(Vector3.down), false);
                Util.PlaySound(BaseSlideState.soundString, base.gameObject);
                this.characterMotor.Motor.ForceUnground();
                this.characterMotor.velocity.y = 50f;
            }
            if (fixedAge >= duration * .75f && !startedFall)
            {
                startedFall = true;
                EffectManager.SimpleEffect(BaseSlideState.slideEffectPrefab, base.characterBody.corePosition, Quaternion.LookRotation(Vector3.up), false);
                this.characterMotor.velocity.y = -100f;
                // The fall damage flag is set for the dive and cleared in OnExit.
                base.characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            }
            // Landing counts only after the dive started.
            if (startedFall && !hasLanded && isGrounded)
            {
                hasLanded = true;
                characterMotor.velocity = Vector3.zero;
                this.characterMotor.walkSpeedPenaltyCoefficient = 0f;
                EffectManager.SimpleEffect(Shell.preShieldEffect, base.characterBody.corePosition, Quaternion.identity, false);
                characterBody.isSprinting = false;
                EffectManager.SimpleEffect(FistSlam.slamImpactEffect, base.characterBody.footPosition, Quaternion.identity, false);
                Util.PlaySound(ExitSkyLeap.soundString, base.gameObject);
                if (this.isAuthority)
                {
                    // Deals 28 times the damage stat across a radius of 18 with no falloff, plus a
                    // 200 upward push on top of the 100 base force.
                    var blastAttack = new BlastAttack
                    {
                        attacker = base.gameObject,
                        baseDamage = this.damageStat * 28f,
                        baseForce = 100f,
                        bonusForce = Vector3.up * 200f,
                        crit = base.RollCrit(),
                        damageType = DamageType.Freeze2s | DamageType.Stun1s | DamageType.BypassBlock,
                        falloffModel = BlastAttack.FalloffModel.None,
                        inflictor = base.gameObject,
                        position = base.characterBody.footPosition,
                        procCoefficient = 1f,
                        radius = 18f,
                        teamIndex = base.GetTeam()
                    };

                    blastAttack.Fire();

                    // Sixteen waves at 22.5 degree steps cover a full circle. The angles turn
                    // about world up from the identity rotation, so the ring is laid out in world
                    // directions regardless of facing.
                    for (int i = 0; i < 16; i++)
                    {
                        var fireProjectileInfo = default(FireProjectileInfo);
                        fireProjectileInfo.projectilePrefab = myProjectile;
                        fireProjectileInfo.position = base.characterBody.footPosition;
                        fireProjectileInfo.rotation = Quaternion.identity * Quaternion.AngleAxis(i * 22.5f, Vector3.up);
                        fireProjectileInfo.owner = base.gameObject;
                        // Waves are fired with zero damage, zero force and no crit.
                        fireProjectileInfo.damage = this.damageStat * 0f;
                        fireProjectileInfo.force = 0f;
                        fireProjectileInfo.crit = false;

                        ProjectileManager.instance.FireProjectile(fireProjectileInfo);
                    }
                }
                // Landing time, from which the exit delay counts.
                adjustedDuration = base.fixedAge;
            }

            // At attack speed 1 the state ends 1 s after landing; the 10 s cap ends it if no
            // landing happens.
            if (hasLanded && base.fixedAge >= adjustedDuration + postLandDuration / attackSpeedStat)
            {
                outer.SetNextStateToMain();
            }
            else if (base.fixedAge >= maxDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            PlayAnimation("Gesture, Additive", "Empty");
            PlayAnimation("Gesture, Override", "Empty");
            base.characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            base.characterMotor.walkSpeedPenaltyCoefficient = 1f;
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Stun;
        }
    }
}
