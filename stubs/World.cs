// Stand-in for the game's assets and its running world: the prefabs that the mod loads, and a plain scene that
// spawns bodies, steps them at the game's fixed step and keeps what the skills fire. Not the game's code.
using System;
using System.Collections.Generic;
using EntityStates;
using KinematicCharacterController;
using RoR2.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public static class World
    {
        public const float gravity = -30f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        // Each FireProjectileInfo given to the ProjectileManager and each BlastAttack fired, with the time it came.
        public static readonly List<(float time, object shot)> shots = new List<(float time, object shot)>();

        public static float time { get; private set; }

        public static void Clear()
        {
            time = 0f;
            objects.Clear();
            shots.Clear();
        }

        public static GameObject SpawnBody(GameObject bodyPrefab, Vector3 position)
        {
            GameObject body = Object.Instantiate(bodyPrefab, position, Quaternion.identity);
            body.GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            body.GetComponent<CharacterMotor>().Motor.grounded = position.y <= 0f;
            foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>())
            {
                machine.SetState(EntityStateCatalog.InstantiateState(machine.mainStateType));
            }
            objects.Add(body);
            return body;
        }

        // A monster's HurtBox at the position, for searches to find.
        public static void SpawnEnemy(Vector3 position)
        {
            GameObject monster = new GameObject("Monster");
            monster.AddComponent<HurtBox>().teamIndex = TeamIndex.Monster;
            monster.transform.localPosition = position;
            objects.Add(monster);
        }

        // One fixed step: the state machines, then the motors (root motion, velocity, gravity, the ground at y = 0),
        // then one frame's Update.
        public static void FixedStep()
        {
            time += Time.fixedDeltaTime;
            foreach (GameObject gameObject in objects)
            {
                Array.ForEach(gameObject.GetComponents<EntityStateMachine>(), machine => machine.FixedUpdate());
                CharacterMotor motor = gameObject.GetComponent<CharacterMotor>();
                if (motor)
                {
                    if (!motor.isGrounded && motor.gravityParameters.channeledAntiGravityGranterCount <= 0)
                    {
                        motor.velocity.y += gravity * Time.fixedDeltaTime;
                    }
                    Transform transform = gameObject.transform;
                    transform.localPosition += motor.rootMotion + motor.velocity * Time.fixedDeltaTime;
                    motor.rootMotion = Vector3.zero;
                    motor.Motor.grounded = transform.localPosition.y <= 0f && motor.velocity.y <= 0f;
                    if (motor.Motor.grounded)
                    {
                        transform.localPosition.y = 0f;
                        motor.velocity.y = 0f;
                    }
                }
                Array.ForEach(gameObject.GetComponents<EntityStateMachine>(), machine => machine.Update());
            }
        }

        // As the game does when the skill's button is pressed: its state goes to its state machine, which then runs
        // step by step until it is back in its main state, or maxSeconds have passed. Returns the seconds it ran.
        public static float RunSkill(GameObject body, Skills.SkillDef skillDef, float maxSeconds)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(body, skillDef.activationStateMachineName);
            machine.SetNextState(EntityStateCatalog.InstantiateState(skillDef.activationState));
            float start = time;
            do
            {
                FixedStep();
            }
            while (machine.state.GetType() != machine.mainStateType.stateType && time - start < maxSeconds);
            return time - start;
        }

        internal static List<T> Collect<T>(Action<List<T>> getAdditionalEntries)
        {
            List<T> entries = new List<T>();
            getAdditionalEntries?.Invoke(entries);
            return entries;
        }
    }

    internal static class GameAssets
    {
        internal static GameObject Prefab(string name, params Type[] components)
        {
            GameObject prefab = new GameObject(name);
            Array.ForEach(components, type => prefab.AddComponent(type));
            return prefab;
        }

        internal static Object Load(string path)
        {
            switch (path)
            {
                case "Prefabs/CharacterBodies/LunarGolemBody":
                    return LunarGolemBody();
                case "Prefabs/CharacterBodies/CrocoBody":
                    GameObject croco = Prefab("CrocoBody", typeof(CameraTargetParams));
                    croco.GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos = new Vector3(0f, 0f, -12f);
                    return croco;
                case "Prefabs/CharacterBodies/LoaderBody":
                    GameObject loader = Prefab("LoaderBody", typeof(CharacterBody));
                    loader.GetComponent<CharacterBody>().crosshairPrefab = Prefab("LoaderCrosshair", typeof(LoaderHookCrosshairController));
                    loader.GetComponent<CharacterBody>().crosshairPrefab.GetComponent<LoaderHookCrosshairController>().range = 80f;
                    return loader;
                case "Prefabs/CharacterBodies/ToolbotBody":
                    GameObject toolbot = Prefab("ToolbotBody", typeof(CharacterBody));
                    toolbot.GetComponent<CharacterBody>().preferredPodPrefab = Prefab("RoboCratePod");
                    return toolbot;
                default:
                    return null;
            }
        }

        private static GameObject LunarGolemBody()
        {
            GameObject body = Prefab("LunarGolemBody", typeof(CharacterBody), typeof(ModelLocator), typeof(CapsuleCollider), typeof(KinematicCharacterMotor), typeof(CharacterMotor), typeof(CharacterDirection), typeof(InputBankTest), typeof(CameraTargetParams), typeof(SetStateOnHurt), typeof(SkillLocator), typeof(TeamComponent), typeof(SfxLocator));
            Transform modelBase = Child(body.transform, "ModelBase", Vector3.zero);
            Transform model = Child(modelBase, "mdlLunarGolem", Vector3.zero);
            model.gameObject.AddComponent<ModelSkinController>().skins = new SkinDef[0];
            model.gameObject.AddComponent<ChildLocator>().transformPairs = new[]
            {
                Muzzle(model, "MuzzleLT", new Vector3(-2f, 6f, 1.5f)),
                Muzzle(model, "MuzzleRT", new Vector3(2f, 6f, 1.5f)),
                Muzzle(model, "MuzzleLB", new Vector3(-2f, 4f, 1.5f)),
                Muzzle(model, "MuzzleRB", new Vector3(2f, 4f, 1.5f))
            };
            CharacterModel characterModel = model.gameObject.AddComponent<CharacterModel>();
            characterModel.mainSkinnedMeshRenderer = Child(model, "LunarGolemMesh", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = characterModel.mainSkinnedMeshRenderer } };
            body.GetComponent<ModelLocator>().modelBaseTransform = modelBase;
            body.GetComponent<ModelLocator>().modelTransform = model;

            CharacterBody characterBody = body.GetComponent<CharacterBody>();
            characterBody.aimOriginTransform = Child(body.transform, "AimOrigin", new Vector3(0f, 4f, 0f));
            characterBody.baseDamage = 15f;
            characterBody.baseMaxHealth = 1000f;
            characterBody.baseArmor = 20f;
            characterBody.baseMoveSpeed = 10f;
            KinematicCharacterMotor motor = body.GetComponent<KinematicCharacterMotor>();
            motor.Capsule = body.GetComponent<CapsuleCollider>();
            motor.SetCapsuleDimensions(3f, 9f, 0f);
            body.GetComponent<CharacterMotor>().Motor = motor;
            body.GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos = new Vector3(0f, 1f, -20f);
            body.GetComponent<SfxLocator>().barkSound = "Play_lunar_golem_idle_VO";

            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            skillLocator.primary = body.AddComponent<GenericSkill>();
            skillLocator.secondary = body.AddComponent<GenericSkill>();
            skillLocator.utility = body.AddComponent<GenericSkill>();
            skillLocator.special = body.AddComponent<GenericSkill>();
            skillLocator.allSkills = body.GetComponents<GenericSkill>();
            foreach (string machineName in new[] { "Body", "Weapon" })
            {
                EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
                machine.customName = machineName;
                machine.mainStateType = new SerializableEntityStateType(typeof(Idle));
            }
            return body;
        }

        private static Transform Child(Transform parent, string name, Vector3 localPosition)
        {
            Transform child = new GameObject(name).transform;
            child.parent = parent;
            child.localPosition = localPosition;
            return child;
        }

        private static ChildLocator.NameTransformPair Muzzle(Transform model, string name, Vector3 localPosition)
        {
            return new ChildLocator.NameTransformPair { name = name, transform = Child(model, name, localPosition) };
        }
    }
}
