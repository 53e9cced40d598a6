// Stand-in for the game's entity states (EntityStates): the state machine that runs a skill step by step, and the
// game's own states whose prefabs and strings the mod clones or reads. Plain: not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Pain,
        Stun,
        Frozen,
        Vehicle,
        Death
    }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; }
    }

    public static class EntityStateCatalog
    {
        public static event Action<List<Type>> getAdditionalEntityStates;

        public static List<Type> allStateTypes { get { return World.Collect(getAdditionalEntityStates); } }

        public static EntityState InstantiateState(SerializableEntityStateType serializableStateType)
        {
            return (EntityState)Activator.CreateInstance(serializableStateType.stateType);
        }
    }

    // Each fixed step the game calls the state's FixedUpdate, and each frame its Update; a next state set during
    // either takes over at the start of the next call, after the old state's OnExit.
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType mainStateType;
        private EntityState nextState;

        public EntityState state { get; private set; }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(machine => machine.customName == customName);
        }

        public void SetNextState(EntityState newNextState)
        {
            this.nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            this.SetNextState(EntityStateCatalog.InstantiateState(this.mainStateType));
        }

        public void SetState(EntityState newState)
        {
            this.nextState = null;
            this.state?.OnExit();
            this.state = newState;
            newState.outer = this;
            newState.OnEnter();
        }

        public void FixedUpdate()
        {
            if (this.nextState != null)
            {
                this.SetState(this.nextState);
            }
            this.state.FixedUpdate();
        }

        public void Update()
        {
            if (this.nextState != null)
            {
                this.SetState(this.nextState);
            }
            this.state.Update();
        }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        public GameObject gameObject { get { return this.outer.gameObject; } }
        /// <summary>
        /// Always true in this stub. In the game it is true only where this machine has network
        /// authority, so non-authority copies never fire the blasts.
        /// </summary>
        protected bool isAuthority { get { return true; } }
        protected CharacterBody characterBody { get { return this.outer.GetComponent<CharacterBody>(); } }
        protected CharacterMotor characterMotor { get { return this.outer.GetComponent<CharacterMotor>(); } }
        protected CharacterDirection characterDirection { get { return this.outer.GetComponent<CharacterDirection>(); } }
        protected InputBankTest inputBank { get { return this.outer.GetComponent<InputBankTest>(); } }
        protected ModelLocator modelLocator { get { return this.outer.GetComponent<ModelLocator>(); } }
        protected CameraTargetParams cameraTargetParams { get { return this.outer.GetComponent<CameraTargetParams>(); } }
        protected SfxLocator sfxLocator { get { return this.outer.GetComponent<SfxLocator>(); } }
        protected bool isGrounded { get { return this.characterMotor.isGrounded; } }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
            this.fixedAge += Time.fixedDeltaTime;
        }

        public virtual void Update()
        {
        }

        public virtual InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }

        public static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }

        protected Transform GetModelTransform()
        {
            return this.modelLocator.modelTransform;
        }

        protected Ray GetAimRay()
        {
            return new Ray(this.characterBody.aimOrigin, this.inputBank.aimDirection);
        }

        protected TeamIndex GetTeam()
        {
            return TeamComponent.GetObjectTeam(this.gameObject);
        }

        /// <summary>
        /// Empty in this stub; in the game it plays the named state on the model's animator layer.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName)
        {
        }

        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
        }

        protected void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration)
        {
        }

        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
        }

        protected void StartAimMode(float duration = 2f, bool snap = false)
        {
        }
    }

    public class BaseState : EntityState
    {
        protected float attackSpeedStat = 1f;
        protected float damageStat;
        protected float critStat;
        protected float moveSpeedStat;

        public override void OnEnter()
        {
            base.OnEnter();
            this.attackSpeedStat = this.characterBody.attackSpeed;
            this.damageStat = this.characterBody.damage;
            this.critStat = this.characterBody.crit;
            this.moveSpeedStat = this.characterBody.moveSpeed;
        }

        protected bool RollCrit()
        {
            return UnityEngine.Random.Range(0f, 100f) < this.critStat;
        }

        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
        }
    }

    public class Idle : EntityState
    {
    }
}

namespace EntityStates.LunarGolem
{
    public class FireTwinShots : BaseState
    {
        public static GameObject projectilePrefab = GameAssets.Prefab("LunarGolemTwinShotProjectile", typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileImpactExplosion), typeof(ProjectileSimple));
        public static GameObject effectPrefab = GameAssets.Prefab("MuzzleflashLunarGolemTwinShot");
        public static GameObject dustEffectPrefab = GameAssets.Prefab("LunarGolemTwinShotDust");
        public static string leftMuzzleTop = "MuzzleLT";
        public static string rightMuzzleTop = "MuzzleRT";
        public static string leftMuzzleBot = "MuzzleLB";
        public static string rightMuzzleBot = "MuzzleRB";
        public static float damageCoefficient = 2f;
        public static string attackSoundString = "Play_lunar_golem_attack1_launch";
    }

    public class ChargeTwinShot : BaseState
    {
        public static GameObject effectPrefab = GameAssets.Prefab("LunarGolemTwinShotCharge", typeof(ScaleParticleSystemDuration));
        public static string chargeSoundString = "Play_lunar_golem_attack1_charge";
    }

    public class Shell : BaseState
    {
        public static GameObject preShieldEffect = GameAssets.Prefab("LunarGolemShieldCharge");
    }
}

namespace EntityStates.LunarWisp
{
    public class SeekingBomb : BaseState
    {
        public static GameObject projectilePrefab = GameAssets.Prefab("LunarWispTrackingBomb", typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileImpactExplosion), typeof(SphereCollider), typeof(ProjectileSteerTowardTarget), typeof(ProjectileSimple));
        public static GameObject chargingEffectPrefab = GameAssets.Prefab("LunarWispTrackingBombCharge", typeof(ScaleParticleSystemDuration));
        public static string spinUpSoundString = "Play_lunar_wisp_attack2_chargeLoop";
        public static string spinDownSoundString = "Stop_lunar_wisp_attack2_chargeLoop";
        public static string fireBombSoundString = "Play_lunar_wisp_attack2_launch";
    }
}

namespace EntityStates.BrotherMonster
{
    public class WeaponSlam : BaseState
    {
        public static GameObject waveProjectilePrefab = GameAssets.Prefab("BrotherSunderWave", typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileCharacterController));
        public static GameObject pillarProjectilePrefab = GameAssets.Prefab("BrotherFirePillar", typeof(ProjectileController), typeof(ProjectileDamage), typeof(AlignToNormal), typeof(ProjectileDotZone));
    }

    public class FistSlam : BaseState
    {
        public static GameObject slamImpactEffect = GameAssets.Prefab("BrotherSlamImpact");
    }

    public class BaseSlideState : BaseState
    {
        public static GameObject slideEffectPrefab = GameAssets.Prefab("BrotherDashEffect");
        public static string soundString = "Play_moonBrother_dash";
    }

    public class ExitSkyLeap : BaseState
    {
        public static string soundString = "Play_moonBrother_blueWall_slam_start";
    }
}

namespace EntityStates.BrotherMonster.Weapon
{
    public class FireLunarShards : BaseState
    {
        public static GameObject projectilePrefab = GameAssets.Prefab("LunarShardProjectile", typeof(ProjectileController), typeof(ProjectileDamage));
        public static GameObject muzzleFlashEffectPrefab = GameAssets.Prefab("MuzzleflashLunarShard");
        public static string fireSound = "Play_moonBrother_m1_laser_shoot";
    }
}
