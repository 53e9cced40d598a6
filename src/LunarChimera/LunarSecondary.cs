/*
 * Performs a short hop that turns into a forced dive and a ground slam. FixedUpdate jumps on its
 * first tick, drives the character down once the attack-speed-scaled rise time ends, and on
 * touching ground fires a blast with a radius of 12 that carries the configured debuff plus a
 * stun. Jumped, falling and landed flags make each phase run once and in order. The state ends
 * shortly after landing or at a hard 5 s cap, and OnExit restores the fall damage flag and walk
 * speed that the dive and landing changed.
 */
using UnityEngine;
using RoR2;
using KinematicCharacterController;
using EntityStates;
using EntityStates.BrotherMonster;
using R2API;

namespace LunarChimera
{
    public class LunarSecondary : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            // Rise time before the dive; at attack speed 2 the dive begins after .25 s.
            this.duration = this.totalDuration / this.attackSpeedStat;
            // Static slam effect, cloned once at quarter scale and shared by every instance.
            if (!smallSlam)
            {
                smallSlam = PrefabAPI.InstantiateClone(FistSlam.slamImpactEffect, "Prefabs/Custom/SmallSlam");
                smallSlam.transform.localScale *= 0.25f;
            }
            // Same selector mapping as the alt special: 0 adds nothing, 1 to 6 give the commented
            // debuffs, and any other value gives Freeze2s.
            if (this.debuffID == 0)
            {
                this.debuffType = DamageType.Generic;
            }
            else if (this.debuffID == 1)
            {
                this.debuffType = DamageType.Freeze2s; // Frost
            }
            else if (this.debuffID == 2)
            {
                this.debuffType = DamageType.BleedOnHit; // Bleed
            }
            else if (this.debuffID == 3)
            {
                this.debuffType = DamageType.Shock5s; // Shock
            }
            else if (this.debuffID == 4)
            {
                this.debuffType = DamageType.WeakOnHit; // Fracture
            }
            else if (this.debuffID == 5)
            {
                this.debuffType = DamageType.CrippleOnHit;  // Cripple
            }
            else if (this.debuffID == 6)
            {
                this.debuffType = DamageType.SlowOnHit;   // Slow
            }
            else
            {
                this.debuffType = DamageType.Freeze2s;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // First tick only: leaves the ground at 50 upward.
            if (!this.hasJumped)
            {
                this.hasJumped = true;
                EffectManager.SimpleEffect(BaseSlideState.slideEffectPrefab, base.characterBody.corePosition, Quaternion.LookRotation(Vector3.down), false);
                Util.PlaySound(BaseSlideState.soundString, base.gameObject);
                this.characterMotor.Motor.ForceUnground();
                this.characterMotor.velocity.y = 50f;
            }
            // When the rise time is up, snaps to 100 downward and sets the ignore-fall-damage flag
            // so the dive itself causes no fall damage.
            if (base.fixedAge >= this.duration && !this.startedFall)
            {
                this.startedFall = true;
                EffectManager.SimpleEffect(BaseSlideState.slideEffectPrefab, base.characterBody.corePosition, Quaternion.LookRotation(Vector3.up), false);
                this.characterMotor.velocity.y = -100f;
                base.characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
            }
            // Landing counts only after the dive began, so being grounded on the jump's first
            // ticks does not trigger the slam.
            if (this.startedFall && !this.hasLanded && base.isGrounded)
            {
                this.hasLanded = true;
                this.characterMotor.velocity = Vector3.zero;
                // A zero walk speed coefficient pins the character in place until OnExit sets it
                // back to 1.
                this.characterMotor.walkSpeedPenaltyCoefficient = 0f;
                EffectManager.SimpleEffect(smallSlam, base.characterBody.footPosition, Quaternion.identity, false);
                Util.PlaySound(ExitSkyLeap.soundString, base.gameObject);
                if (base.isAuthority)
                {
                    BlastAttack blastAttack = new BlastAttack();
                    blastAttack.attacker = base.gameObject;
                    // Damage is 12 times the config value times the damage stat, with no falloff
                    // across the radius of 12.
                    blastAttack.baseDamage = this.damage * this.damageStat;
                    blastAttack.baseForce = 200f;
                    blastAttack.crit = base.RollCrit();
                    blastAttack.damageType = this.debuffType | DamageType.Stun1s;
                    blastAttack.falloffModel = BlastAttack.FalloffModel.None;
                    blastAttack.inflictor = base.gameObject;
                    blastAttack.position = base.characterBody.footPosition;
                    blastAttack.procCoefficient = 1f;
                    blastAttack.radius = 12f;
                    blastAttack.teamIndex = base.GetTeam();
                    blastAttack.Fire();
                }
                // Landing time, from which the exit delay counts.
                this.adjustedDuration = base.fixedAge;
            }
            // Ends .1 s after landing at attack speed 1, so landing at .9 s exits at 1.0 s. The 5
            // s cap ends the state even if it never lands.
            if (this.hasLanded && base.fixedAge >= this.adjustedDuration + this.postLandDuration / this.attackSpeedStat)
            {
                outer.SetNextStateToMain();
            }
            else if (base.fixedAge >= this.maxDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.PlayAnimation("Gesture, Additive", "Empty");
            base.PlayAnimation("Gesture, Override", "Empty");
            // Clears the fall damage flag and restores walking whether or not the state reached
            // landing.
            base.characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            base.characterMotor.walkSpeedPenaltyCoefficient = 1f;
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Stun;
        }

        private float duration;

        private float totalDuration = 0.5f;

        private float maxDuration = 5f;

        private bool hasJumped = false;

        private bool startedFall = false;

        private bool hasLanded = false;

        private float adjustedDuration = 0f;

        private float postLandDuration = 0.1f;

        /// <summary>
        /// Blast coefficient, read from config when the state object is constructed.
        /// </summary>
        private float damage = 12 * LunarChimera.configSecondaryDamage.Value;

        private float debuffID = LunarChimera.configSecondaryDebuff.Value;

        private DamageType debuffType;

        private static GameObject smallSlam;
    }
}
