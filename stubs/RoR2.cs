// Stand-in for Risk of Rain 2 (RoR2, RoR2.Skills, RoR2.Projectile, RoR2.UI, KinematicCharacterController), the host
// program that runs the mod: a plain one, just enough for the mod's own code to run and its results to be read.
// Effects, sounds, animations, aim mode and recoil do nothing. Not the game's code: written from the mod's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags
        {
            None = 0,
            IgnoreFallDamage = 1,
            SprintAnyDirection = 2,
            ResistantToAOE = 4
        }

        public BodyFlags bodyFlags;
        public Transform aimOriginTransform;
        public GameObject crosshairPrefab;
        public GameObject preferredPodPrefab;
        public bool isSprinting;
        public float baseDamage;
        public float levelDamage;
        public float baseCrit;
        public float levelCrit;
        public float baseMaxHealth;
        public float levelMaxHealth;
        public float baseArmor;
        public float levelArmor;
        public float baseRegen;
        public float levelRegen;
        public float baseMoveSpeed;
        public float levelMoveSpeed;
        public float baseAttackSpeed = 1f;
        public float sprintingSpeedMultiplier = 1.45f;

        // The stats at level 1, the only level here.
        public float damage { get { return this.baseDamage; } }
        public float attackSpeed { get { return this.baseAttackSpeed; } }
        public float moveSpeed { get { return this.baseMoveSpeed; } }
        public float crit { get { return this.baseCrit; } }

        public Vector3 corePosition { get { return this.transform.position; } }
        public Vector3 footPosition { get { return this.transform.position; } }
        public Vector3 aimOrigin { get { return this.aimOriginTransform.position; } }

        public bool RollCrit()
        {
            return UnityEngine.Random.Range(0f, 100f) < this.crit;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelBaseTransform;
        public Transform modelTransform;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
        }

        public RendererInfo[] baseRendererInfos;
        internal SkinnedMeshRenderer mainSkinnedMeshRenderer;
    }

    public class ChildLocator : MonoBehaviour
    {
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs;

        public Transform FindChild(string childName)
        {
            return Array.Find(this.transformPairs, pair => pair.name == childName).transform;
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class SkinDef : ScriptableObject
    {
        /// <summary>
        /// These four structs are empty here, whereas the game's carry what to swap (for a mesh
        /// replacement, the renderer and the mesh), so a skin built with them changes nothing in
        /// this stub.
        /// </summary>
        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }

        public struct MinionSkinReplacement
        {
        }

        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public string unlockableName;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
    }

    public struct CharacterGravityParameters
    {
        public int channeledAntiGravityGranterCount;
    }

    public class CharacterMotor : MonoBehaviour
    {
        public KinematicCharacterMotor Motor;
        public Vector3 velocity;
        public Vector3 rootMotion;
        public float walkSpeedPenaltyCoefficient = 1f;
        public CharacterGravityParameters gravityParameters;

        public bool isGrounded { get { return this.Motor.grounded; } }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 forward = Vector3.forward;
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
        }

        public Vector3 moveVector;
        public Vector3 aimDirection = Vector3.forward;
        public ButtonState skill1;
    }

    public class CharacterCameraParams
    {
        public Vector3 standardLocalCameraPos;
        public float pivotVerticalOffset;
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams = new CharacterCameraParams();
        public Vector3 idealLocalCameraPos;
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public bool canBeHitStunned = true;
    }

    public class GenericSkill : MonoBehaviour
    {
        private SkillFamily _skillFamily;

        public SkillFamily skillFamily { get { return this._skillFamily; } }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
        internal GenericSkill[] allSkills;
    }

    public class SfxLocator : MonoBehaviour
    {
        public string barkSound;
    }

    public enum TeamIndex
    {
        None = -1,
        Neutral,
        Player,
        Monster
    }

    public struct TeamMask
    {
        private int mask;

        public static TeamMask allButNeutral { get { return new TeamMask { mask = ~(1 << (int)TeamIndex.Neutral) }; } }

        public void RemoveTeam(TeamIndex teamIndex)
        {
            this.mask &= ~(1 << (int)teamIndex);
        }

        public bool HasTeam(TeamIndex teamIndex)
        {
            return teamIndex >= TeamIndex.Neutral && (this.mask & 1 << (int)teamIndex) != 0;
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent teamComponent = gameObject.GetComponent<TeamComponent>();
            return teamComponent ? teamComponent.teamIndex : TeamIndex.None;
        }
    }

    public class HurtBox : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
    }

    // Finds the HurtBoxes in the world on a team in the mask, within the distance and the angle of the search direction.
    public class BullseyeSearch
    {
        public enum SortMode
        {
            None,
            Distance
        }

        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity;
        public float maxAngleFilter = 180f;
        public TeamMask teamMaskFilter;
        public SortMode sortMode;
        private List<HurtBox> candidates = new List<HurtBox>();

        public void RefreshCandidates()
        {
            this.candidates = World.objects.SelectMany(gameObject => gameObject.GetComponentsInChildren<HurtBox>())
                .Where(hurtBox => hurtBox && this.teamMaskFilter.HasTeam(hurtBox.teamIndex))
                .Where(hurtBox => (hurtBox.transform.position - this.searchOrigin).magnitude <= this.maxDistanceFilter)
                .Where(hurtBox => Vector3.Angle(this.searchDirection, hurtBox.transform.position - this.searchOrigin) <= this.maxAngleFilter)
                .OrderBy(hurtBox => this.sortMode == SortMode.Distance ? (hurtBox.transform.position - this.searchOrigin).magnitude : 0f)
                .ToList();
        }

        public IEnumerable<HurtBox> GetResults()
        {
            return this.candidates;
        }
    }

    [Flags]
    public enum DamageType
    {
        Generic = 0,
        NonLethal = 1,
        BypassBlock = 2,
        Stun1s = 4,
        Freeze2s = 8,
        Shock5s = 16,
        SlowOnHit = 32,
        CrippleOnHit = 64,
        WeakOnHit = 128,
        BleedOnHit = 256
    }

    public enum DamageColorIndex
    {
        Default
    }

    public struct ProcChainMask
    {
    }

    public class BlastAttack
    {
        public enum FalloffModel
        {
            None,
            Linear,
            SweetSpot
        }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public Vector3 position;
        public float radius;
        public FalloffModel falloffModel;
        public float baseDamage;
        public float baseForce;
        public Vector3 bonusForce;
        public bool crit;
        public DamageType damageType;
        public float procCoefficient;

        /// <summary>
        /// In the game Fire damages the bodies inside the radius; this stub only records the blast
        /// with the current time in World.shots, so nothing is hit and falloff, force and proc
        /// coefficient have no effect.
        /// </summary>
        public void Fire()
        {
            World.shots.Add((World.time, this));
        }
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation;
    }

    public static class EffectManager
    {
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit)
        {
        }

        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
        }
    }

    public class ScaleParticleSystemDuration : MonoBehaviour
    {
        public float newDuration;
    }

    public class AlignToNormal : MonoBehaviour
    {
        public float maxDistance;
    }

    public static class Util
    {
        public static void PlaySound(string soundString, GameObject gameObject)
        {
        }

        public static void PlayScaledSound(string soundString, GameObject gameObject, float playbackRate)
        {
        }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return QuaternionSafeLookRotation(forward, Vector3.up);
        }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward, Vector3 upwards)
        {
            return forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward, upwards);
        }

        // Turns the direction by a random angle between the spreads, scaled for yaw and pitch, plus the bonuses.
        public static Vector3 ApplySpread(Vector3 aimDirection, float minSpread, float maxSpread, float spreadYawScale, float spreadPitchScale, float bonusYaw = 0f, float bonusPitch = 0f)
        {
            Vector3 right = Vector3.Cross(Vector3.up, aimDirection).normalized;
            float yaw = UnityEngine.Random.Range(minSpread, maxSpread) * spreadYawScale + bonusYaw;
            float pitch = UnityEngine.Random.Range(minSpread, maxSpread) * spreadPitchScale + bonusPitch;
            return Quaternion.AngleAxis(yaw, Vector3.up) * (Quaternion.AngleAxis(-pitch, right) * aimDirection);
        }
    }

    public static class BodyCatalog
    {
        public static event Action<List<GameObject>> getAdditionalEntries;

        public static List<GameObject> allBodyPrefabs { get { return World.Collect(getAdditionalEntries); } }
    }

    public class SurvivorDef
    {
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public string name;
        public string descriptionToken;
        public Color primaryColor;
        public string unlockableName;
    }

    public static class SurvivorCatalog
    {
        public static event Action<List<SurvivorDef>> getAdditionalSurvivorDefs;

        public static List<SurvivorDef> allSurvivorDefs { get { return World.Collect(getAdditionalSurvivorDefs); } }
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public Node(string name, bool isFolder)
            {
                this.name = name;
                this.isFolder = isFolder;
            }

            public string name { get; }
            public bool isFolder { get; }
        }
    }
}

namespace RoR2.UI
{
    public class LoaderHookCrosshairController : MonoBehaviour
    {
        public float range;
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority;
        public int baseMaxStock;
        public float baseRechargeInterval;
        public int rechargeStock;
        public int requiredStock;
        public int stockToConsume;
        public bool beginSkillCooldownOnSkillEnd;
        public bool canceledFromSprinting;
        public bool fullRestockOnAssign;
        public bool isBullets;
        public bool isCombatSkill;
        public bool mustKeyPress;
        public bool noSprint;
        public float shootDelay;
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public Sprite icon;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public string unlockableName;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants;
    }

    public static class SkillCatalog
    {
        public static event Action<List<SkillDef>> getAdditionalSkillDefs;
        public static event Action<List<SkillFamily>> getAdditionalSkillFamilies;

        public static List<SkillDef> allSkillDefs { get { return World.Collect(getAdditionalSkillDefs); } }
        public static List<SkillFamily> allSkillFamilies { get { return World.Collect(getAdditionalSkillFamilies); } }
    }
}

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public GameObject target;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public bool useFuseOverride;
        public bool useSpeedOverride;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        /// <summary>
        /// The game spawns the projectile prefab and lets it fly; this stub only records the info
        /// with the current time in World.shots, so no projectile exists to hit, steer, explode or
        /// fire children.
        /// </summary>
        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            World.shots.Add((World.time, fireProjectileInfo));
        }
    }

    public class ProjectileController : MonoBehaviour
    {
        public float procCoefficient = 1f;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public DamageType damageType;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float velocity;
        public float oscillateMagnitude;
        public float oscillateSpeed;
        public bool enableVelocityOverLifetime;
        public AnimationCurve velocityOverLifetime;
    }

    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public BlastAttack.FalloffModel falloffModel;
        public float blastRadius;
        public bool fireChildren;
        public int childrenCount;
        public float childrenDamageCoefficient;
        public GameObject childrenProjectilePrefab;
    }

    public class ProjectileSteerTowardTarget : MonoBehaviour
    {
        public float rotationSpeed;
    }

    public class ProjectileCharacterController : MonoBehaviour
    {
        public float lifetime;
    }

    public class ProjectileDotZone : MonoBehaviour
    {
        public float lifetime;
        public Vector3 forceVector;
    }
}

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public CapsuleCollider Capsule;
        public float CapsuleYOffset;
        internal bool grounded;

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            this.Capsule.radius = radius;
            this.Capsule.height = height;
            this.CapsuleYOffset = yOffset;
        }

        public void ForceUnground()
        {
            this.grounded = false;
        }
    }
}
