/*
 * Two Risk of Rain 2 primary-attack entity states that fire either a four-rocket heavy volley or a
 * burst of twelve homing lunar shards from four muzzles. Both scale their length from attack
 * speed, and on first entry clone and tweak the projectile prefabs into static fields shared by
 * every instance of that class. LunarSprintPrimary picks the mode once, on entry, from whether the
 * body is sprinting. LunarChargePrimary always starts charging and switches to the shard burst if
 * the primary button is released before the charge finishes. Only the authority fires projectiles
 * and returns the machine to its main state, while sounds, muzzle flashes and animations run on
 * every client.
 */
using System;
using R2API;
using RoR2;
using UnityEngine;
using BepInEx;
using System.Linq;
using RoR2.Projectile;
using RoR2.Skills;
using EntityStates.LunarGolem;
using EntityStates;
using UnityEngine.Networking;
using BepInEx.Configuration;

namespace LunarChimera
{
    /// <summary>
    /// Sprint-selected variant: sprinting at entry gives the shard burst, otherwise the charged
    /// rocket volley. The two modes never mix within one state.
    /// </summary>
    public class LunarSprintPrimary : BaseState
    {
        /// <summary>
        /// 0 means the charged rocket volley and 1 means the shard burst; FixedUpdate branches only
        /// on this value.
        /// </summary>
        private int attackType = 0;
        private float totalDuration = 2f;
        /// <summary>
        /// Shards still to fire. It stays 0 unless sprint mode is chosen in OnEnter, so the shard
        /// loop cannot run in rocket mode.
        /// </summary>
        private int needleCounter = 0;
        /// <summary>
        /// Time left until the next shard may fire. It can go negative, and the shard loop pays
        /// that debt back by firing more than once in a tick.
        /// </summary>
        private float needleTimer = 0f;
        /// <summary>
        /// Index into the LT, RT, LB, RB muzzle cycle; twelve shards make three full passes, so
        /// each muzzle fires three.
        /// </summary>
        private int muzzleIndex = 0;
        /// <summary>
        /// Guards the rocket volley so it fires once even though fixedAge stays past chargeDuration
        /// on every later tick.
        /// </summary>
        private bool hasFired = false;

        /// <summary>
        /// Per-rocket multiplier applied on top of FireTwinShots.damageCoefficient. The config
        /// value is read when the state object is built, so a changed setting affects the next use.
        /// With the config at 1, each of the four rockets deals body damage × coefficient × 1.25.
        /// </summary>
        public float heavyDamage = 1.25f * LunarChimera.configPrimaryHDamage.Value;
        /// <summary>
        /// Per-shard fraction of body damage. With the config at 1, one shard deals 6.25% and a
        /// full burst of twelve deals 75%.
        /// </summary>
        public float lightDamage = 0.0625f * LunarChimera.configPrimaryLDamage.Value;
        public float maxSpread = 8f;

        /// <summary>
        /// Per-shard flag that a homing target was found this shot; it is reset before each search.
        /// </summary>
        private bool foundTarget = false;

        private float duration;
        private float chargeDuration;
        private GameObject chargeEffectLT;
        private GameObject chargeEffectRT;
        private GameObject chargeEffectLB;
        private GameObject chargeEffectRB;
        private HurtBox target;

        /// <summary>
        /// Static clones shared by all instances of this class, built on first use rather than at
        /// load.
        /// </summary>
        private static GameObject soulRocketPrefab;

        private static GameObject lunarShardPrefab;

        private static GameObject effectPrefab;

        private static GameObject dustEffectPrefab;

        public override void OnEnter()
        {
            base.OnEnter();
            // Worked example: totalDuration 2 at attack speed 1 gives 2 s; at attack speed 2 it
            // gives 1 s.
            this.duration = this.totalDuration / this.attackSpeedStat;
            // The rockets fire at 40% of the state: 0.8 s at attack speed 1, 0.4 s at attack speed
            // 2.
            this.chargeDuration = this.duration * 0.4f;
            // Both projectile clones are made together in this block, so lunarShardPrefab exists
            // whenever soulRocketPrefab does.
            if (!soulRocketPrefab)
            {
                // The third argument true registers the clone with networking, since projectiles
                // are spawned through ProjectileManager across clients.
                soulRocketPrefab = PrefabAPI.InstantiateClone(FireTwinShots.projectilePrefab, "Assets/Custom/SoulRocketProjectile", true);
                // Removes blast falloff so every target in the 25% larger radius takes full
                // damage. The rocket is also made to oscillate and fly 1.5 times faster.
                soulRocketPrefab.GetComponent<ProjectileImpactExplosion>().falloffModel = RoR2.BlastAttack.FalloffModel.None;
                soulRocketPrefab.GetComponent<ProjectileImpactExplosion>().blastRadius *= 1.25f;
                soulRocketPrefab.GetComponent<ProjectileSimple>().oscillateMagnitude = 12.5f;
                soulRocketPrefab.GetComponent<ProjectileSimple>().oscillateSpeed = 10f;
                soulRocketPrefab.GetComponent<ProjectileSimple>().velocity *= 1.5f;
                lunarShardPrefab = PrefabAPI.InstantiateClone(EntityStates.BrotherMonster.Weapon.FireLunarShards.projectilePrefab, "Assets/Custom/LunarShardProjectile", true);
                // Halves how strongly each shard hit triggers on-hit item effects, which suits
                // many small hits.
                lunarShardPrefab.GetComponent<ProjectileController>().procCoefficient = 0.5f;
            }

            // Sprint status is read only here, so starting or stopping sprint later does not
            // change the mode.
            if (this.characterBody.isSprinting)
            {
                this.attackType = 1;
                this.needleCounter = 12;
            }
            else
            {
                // Charge animation length matches chargeDuration, so it ends as the rockets leave.
                base.PlayCrossfade("Gesture, Additive", "ChargeTwinShot", "TwinShot.playbackRate", this.chargeDuration, 0.1f);
                // Pitch/rate of the charge sound rises with attack speed to keep pace with the
                // shorter charge.
                Util.PlayScaledSound(ChargeTwinShot.chargeSoundString, base.gameObject, 1.4f * this.attackSpeedStat);
                ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
                Transform transform = component.FindChild("MuzzleLT");
                Transform transform2 = component.FindChild("MuzzleRT");
                Transform transform3 = component.FindChild("MuzzleLB");
                Transform transform4 = component.FindChild("MuzzleRB");
                this.chargeEffectLT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform.position, transform.rotation);
                this.chargeEffectRT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform2.position, transform2.rotation);
                this.chargeEffectLB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform3.position, transform3.rotation);
                this.chargeEffectRB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform4.position, transform4.rotation);
                // Parenting keeps each glow on its muzzle while the model moves and turns.
                this.chargeEffectLT.transform.parent = transform;
                this.chargeEffectRT.transform.parent = transform2;
                this.chargeEffectLB.transform.parent = transform3;
                this.chargeEffectRB.transform.parent = transform4;
                // Stretches or squeezes each charge particle system to last exactly the charge
                // window.
                this.chargeEffectLT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
                this.chargeEffectRT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
                this.chargeEffectLB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
                this.chargeEffectRB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
            }

            // Keeps the body facing the aim direction for 2 s, the full state length at attack
            // speed 1.
            base.StartAimMode(2f, false);
        }

        

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Fires once, on the first tick at or past chargeDuration, and only in rocket mode.
            if (this.attackType == 0 && base.fixedAge >= this.chargeDuration && !this.hasFired)
            {
                // Only the authority spawns projectiles, so each rocket exists once on the
                // network.
                if (base.isAuthority)
                {
                    Ray aimRay = base.GetAimRay();
                    ChildLocator component = base.modelLocator.modelTransform.GetComponent<ChildLocator>();
                    Transform transform = component.FindChild(FireTwinShots.leftMuzzleTop);
                    Transform transform2 = component.FindChild(FireTwinShots.rightMuzzleTop);
                    Transform transform3 = component.FindChild(FireTwinShots.leftMuzzleBot);
                    Transform transform4 = component.FindChild(FireTwinShots.rightMuzzleBot);
                    // FireProjectileInfo is a struct, so it serves as a shared template and each
                    // copy below can change its own position and rotation.
                    FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
                    fireProjectileInfo.position = base.characterBody.corePosition;
                    fireProjectileInfo.rotation = Util.QuaternionSafeLookRotation(aimRay.direction);
                    fireProjectileInfo.crit = base.characterBody.RollCrit();
                    fireProjectileInfo.damage = base.characterBody.damage * FireTwinShots.damageCoefficient * heavyDamage;
                    fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
                    fireProjectileInfo.owner = base.gameObject;
                    fireProjectileInfo.procChainMask = default(ProcChainMask);
                    fireProjectileInfo.force = 150f;
                    fireProjectileInfo.useFuseOverride = false;
                    fireProjectileInfo.useSpeedOverride = false;
                    fireProjectileInfo.target = null;
                    fireProjectileInfo.projectilePrefab = soulRocketPrefab;
                    // Each plain assignment copies the template; changing one copy leaves the
                    // others and the template as they were.
                    FireProjectileInfo fireProjectileInfo2 = fireProjectileInfo;
                    FireProjectileInfo fireProjectileInfo3 = fireProjectileInfo;
                    FireProjectileInfo fireProjectileInfo4 = fireProjectileInfo;
                    FireProjectileInfo fireProjectileInfo5 = fireProjectileInfo;
                    fireProjectileInfo2.position = transform.position;
                    fireProjectileInfo3.position = transform2.position;
                    fireProjectileInfo4.position = transform3.position;
                    fireProjectileInfo5.position = transform4.position;
                    // The right-hand rockets use Vector3.down as the up vector, which rolls them
                    // 180° about the aim axis compared with the left-hand pair.
                    fireProjectileInfo3.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
                    fireProjectileInfo5.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo2);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo3);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo4);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo5);
                    // Recoil kicks the camera only on the authority, where the shot came from.
                    base.AddRecoil(-0.4f, -0.8f, -0.3f, 0.3f);
                }
                // Runs on every client, because the charge glows were created locally on each one
                // in OnEnter.
                if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
                {
                    EntityState.Destroy(this.chargeEffectLT);
                    EntityState.Destroy(this.chargeEffectRT);
                    EntityState.Destroy(this.chargeEffectLB);
                    EntityState.Destroy(this.chargeEffectRB);
                }
                // Half-scale copies of the twin-shot muzzle and dust effects are made on the first
                // volley and reused after that. They are not network-registered, because every
                // client plays them locally.
                if (!effectPrefab)
                {
                    effectPrefab = PrefabAPI.InstantiateClone(FireTwinShots.effectPrefab, "Prefabs/Custom/minimuzzle", false);
                    dustEffectPrefab = PrefabAPI.InstantiateClone(FireTwinShots.dustEffectPrefab, "Prefabs/Custom/minidust", false);
                    effectPrefab.transform.localScale = Vector3.one * 0.5f;
                    dustEffectPrefab.transform.localScale = Vector3.one * 0.5f;
                }
                // One small flash at each of the four muzzles, plus dust at the model root.
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.leftMuzzleTop, false);
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.rightMuzzleTop, false);
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.leftMuzzleBot, false);
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.rightMuzzleBot, false);
                EffectManager.SimpleMuzzleFlash(dustEffectPrefab, base.gameObject, "Root", false);
                Util.PlaySound(FireTwinShots.attackSoundString, base.gameObject);
                base.PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", this.duration);
                // Set on every client, so non-authority peers also skip the flash and sound on
                // later ticks.
                this.hasFired = true;
            }

            // Can fire several shards in one tick when the interval is shorter than the fixed
            // step. Example: interval 0.02 and step 0.05 gives one shard on the first tick (timer
            // 0 → 0.02 → −0.03), then two on the next (−0.03 → −0.01 → 0.01).
            while (this.attackType == 1 && this.needleTimer <= 0 && this.needleCounter > 0)
            {
                if (base.isAuthority)
                {
                    Ray aimRay = base.GetAimRay();
                    foundTarget = false;
                    // Looks for hurtboxes within 150 units and 15° of the aim ray, on any team
                    // except neutral.
                    BullseyeSearch search = new BullseyeSearch
                    {
                        searchOrigin = aimRay.origin,
                        searchDirection = aimRay.direction,
                        maxDistanceFilter = 150f,
                        maxAngleFilter = 15f,
                        teamMaskFilter = TeamMask.allButNeutral
                    };
                    // Drops the shooter's own team from the mask, so only opposing teams can be
                    // picked.
                    search.teamMaskFilter.RemoveTeam(TeamComponent.GetObjectTeam(gameObject));
                    search.sortMode = BullseyeSearch.SortMode.Distance;
                    search.RefreshCandidates();
                    // The search is sorted by distance, so the first result is the nearest valid
                    // hurtbox; with no candidates FirstOrDefault yields null.
                    this.target = search.GetResults().FirstOrDefault<HurtBox>();
                    if (this.target)
                    {
                        foundTarget = true;
                    }
                    // Defaults to the raw aim direction and is replaced by a line from the aim
                    // origin to the target when one was found.
                    Quaternion aimRotation = Quaternion.LookRotation(aimRay.direction);
                    if (foundTarget)
                    {
                        if (this.target)
                        {
                            aimRotation = Util.QuaternionSafeLookRotation(this.target.transform.position - aimRay.origin);
                        }
                    }
                    aimRay.direction = Util.ApplySpread(aimRay.direction, 0f, this.maxSpread, 4f, 4f, 0f, 0f);
                    FireProjectileInfo fireProjectileInfo = new FireProjectileInfo();
                    ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
                    Transform transform = component.FindChild("MuzzleLT");
                    Transform transform2 = component.FindChild("MuzzleRT");
                    Transform transform3 = component.FindChild("MuzzleLB");
                    Transform transform4 = component.FindChild("MuzzleRB");

                    // Picks the spawn point and flash for the current muzzle in the LT, RT, LB, RB
                    // order.
                    if(muzzleIndex == 0)
                    {
                        fireProjectileInfo.position = transform.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLT", true);
                    }
                    if (muzzleIndex == 1)
                    {
                        fireProjectileInfo.position = transform2.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRT", true);
                    }
                    if (muzzleIndex == 2)
                    {
                        fireProjectileInfo.position = transform3.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLB", true);
                    }
                    if (muzzleIndex == 3)
                    {
                        fireProjectileInfo.position = transform4.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRB", true);
                    }

                    // Wraps 3 back to 0 so the next shard starts a new pass over the four muzzles.
                    muzzleIndex++;
                    if (muzzleIndex >= 4)
                    {
                        muzzleIndex = 0;
                    }

                    fireProjectileInfo.rotation = aimRotation;
                    fireProjectileInfo.crit = base.characterBody.RollCrit();
                    // Shards ignore FireTwinShots.damageCoefficient and scale only by lightDamage.
                    fireProjectileInfo.damage = base.characterBody.damage * lightDamage;
                    fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
                    fireProjectileInfo.owner = base.gameObject;
                    fireProjectileInfo.procChainMask = default(ProcChainMask);
                    // Zero force, so shards do no knockback, unlike the rockets' 150.
                    fireProjectileInfo.force = 0f;
                    fireProjectileInfo.useFuseOverride = false;
                    fireProjectileInfo.useSpeedOverride = false;
                    fireProjectileInfo.target = null;
                    // Passing the target's GameObject lets the projectile prefab home on it.
                    // Without a target the shard flies straight along aimRotation.
                    if (foundTarget && target)
                    {
                        fireProjectileInfo.target = target.gameObject;
                    }

                    fireProjectileInfo.projectilePrefab = lunarShardPrefab;
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo);
                }
                // Played outside the authority check so every client hears each shard.
                Util.PlaySound(EntityStates.BrotherMonster.Weapon.FireLunarShards.fireSound, base.gameObject);

                // Interval is 0.1 s divided by attack speed. At attack speed 1, twelve shards
                // leave at 0, 0.1 … 1.1 s, well inside the 2 s state; both values shrink together
                // as attack speed rises.
                this.needleTimer += 0.1f / this.attackSpeedStat;
                this.needleCounter--;
            }
            // Counts down every tick in both modes. In rocket mode it has no effect because
            // needleCounter stays 0.
            this.needleTimer -= Time.fixedDeltaTime;

            // Ends on time whether or not every shard has fired. Only the authority changes state,
            // and the change is then sent to other clients.
            if (base.isAuthority && base.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }

        }

        

        /// <summary>
        /// Cleans up the charge glows when the state ends before the volley's own cleanup ran, such
        /// as an interrupt during the charge.
        /// </summary>
        public override void OnExit()
        {
            if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
            {
                EntityState.Destroy(this.chargeEffectLT);
                EntityState.Destroy(this.chargeEffectRT);
                EntityState.Destroy(this.chargeEffectLB);
                EntityState.Destroy(this.chargeEffectRB);
            }
            base.OnExit();
        }

        /// <summary>
        /// Only actions of PrioritySkill or higher can cut this attack short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }

    /// <summary>
    /// Hold-to-charge variant: holding primary through the charge fires the rocket volley, and
    /// releasing early switches to the shard burst.
    /// </summary>
    public class LunarChargePrimary : BaseState
    {
        private int attackType = 0;
        private float totalDuration = 2f;
        /// <summary>
        /// Preset to twelve because any charge can turn into a shard burst. The shard loop still
        /// waits for attackType 1.
        /// </summary>
        private int needleCounter = 12;
        private float needleTimer = 0f;
        private int muzzleIndex = 0;
        private bool hasFired = false;

        public float heavyDamage = 1.25f * LunarChimera.configPrimaryHDamage.Value;
        public float lightDamage = 0.0625f * LunarChimera.configPrimaryLDamage.Value;
        public float maxSpread = 8f;

        private bool foundTarget = false;

        private float duration;
        private float chargeDuration;
        private GameObject chargeEffectLT;
        private GameObject chargeEffectRT;
        private GameObject chargeEffectLB;
        private GameObject chargeEffectRB;
        private HurtBox target;

        private static GameObject soulRocketPrefab;

        private static GameObject lunarShardPrefab;

        private static GameObject effectPrefab;

        private static GameObject dustEffectPrefab;

        /// <summary>
        /// Unlike the sprint variant, every entry builds the charge glows, since the mode is only
        /// known later.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.totalDuration / this.attackSpeedStat;
            this.chargeDuration = this.duration * 0.4f;
            if (!soulRocketPrefab)
            {
                soulRocketPrefab = PrefabAPI.InstantiateClone(FireTwinShots.projectilePrefab, "Assets/Custom/SoulRocketProjectile", true);
                soulRocketPrefab.GetComponent<ProjectileImpactExplosion>().falloffModel = RoR2.BlastAttack.FalloffModel.None;
                soulRocketPrefab.GetComponent<ProjectileImpactExplosion>().blastRadius *= 1.25f;
                soulRocketPrefab.GetComponent<ProjectileSimple>().oscillateMagnitude = 12.5f;
                soulRocketPrefab.GetComponent<ProjectileSimple>().oscillateSpeed = 10f;
                soulRocketPrefab.GetComponent<ProjectileSimple>().velocity *= 1.5f;
                lunarShardPrefab = PrefabAPI.InstantiateClone(EntityStates.BrotherMonster.Weapon.FireLunarShards.projectilePrefab, "Assets/Custom/LunarShardProjectile", true);
                lunarShardPrefab.GetComponent<ProjectileController>().procCoefficient = 0.5f;
            }

            // The charge sound starts at once and speeds up with attack speed like the sprint
            // variant's.
            Util.PlayScaledSound(ChargeTwinShot.chargeSoundString, base.gameObject, 1.4f * this.attackSpeedStat);
            ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
            Transform transform = component.FindChild("MuzzleLT");
            Transform transform2 = component.FindChild("MuzzleRT");
            Transform transform3 = component.FindChild("MuzzleLB");
            Transform transform4 = component.FindChild("MuzzleRB");
            this.chargeEffectLT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform.position, transform.rotation);
            this.chargeEffectRT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform2.position, transform2.rotation);
            this.chargeEffectLB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform3.position, transform3.rotation);
            this.chargeEffectRB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, transform4.position, transform4.rotation);
            this.chargeEffectLT.transform.parent = transform;
            this.chargeEffectRT.transform.parent = transform2;
            this.chargeEffectLB.transform.parent = transform3;
            this.chargeEffectRB.transform.parent = transform4;
            this.chargeEffectLT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
            this.chargeEffectRT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
            this.chargeEffectLB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
            this.chargeEffectRB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;

            // Same 2 s aim lock as the sprint variant.
            base.StartAimMode(2f, false);
        }



        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Releasing primary before chargeDuration cancels the volley and starts the shard
            // burst in this same tick. Releasing at or after that point does nothing, because the
            // volley has already fired.
            if (this.attackType == 0 && base.fixedAge < this.chargeDuration && !this.inputBank.skill1.down)
            {
                this.attackType = 1;
                if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
                {
                    EntityState.Destroy(this.chargeEffectLT);
                    EntityState.Destroy(this.chargeEffectRT);
                    EntityState.Destroy(this.chargeEffectLB);
                    EntityState.Destroy(this.chargeEffectRB);
                }
            }
            // Reached only if the button was held for the whole charge, since an earlier release
            // sets attackType to 1 for good.
            if (this.attackType == 0 && base.fixedAge >= this.chargeDuration && !this.hasFired)
            {
                if (base.isAuthority)
                {
                    Ray aimRay = base.GetAimRay();
                    ChildLocator component = base.modelLocator.modelTransform.GetComponent<ChildLocator>();
                    Transform transform = component.FindChild(FireTwinShots.leftMuzzleTop);
                    Transform transform2 = component.FindChild(FireTwinShots.rightMuzzleTop);
                    Transform transform3 = component.FindChild(FireTwinShots.leftMuzzleBot);
                    Transform transform4 = component.FindChild(FireTwinShots.rightMuzzleBot);
                    FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
                    fireProjectileInfo.position = base.characterBody.corePosition;
                    fireProjectileInfo.rotation = Util.QuaternionSafeLookRotation(aimRay.direction);
                    fireProjectileInfo.crit = base.characterBody.RollCrit();
                    fireProjectileInfo.damage = base.characterBody.damage * FireTwinShots.damageCoefficient * heavyDamage;
                    fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
                    fireProjectileInfo.owner = base.gameObject;
                    fireProjectileInfo.procChainMask = default(ProcChainMask);
                    fireProjectileInfo.force = 150f;
                    fireProjectileInfo.useFuseOverride = false;
                    fireProjectileInfo.useSpeedOverride = false;
                    fireProjectileInfo.target = null;
                    fireProjectileInfo.projectilePrefab = soulRocketPrefab;
                    // Same struct-copy template as in the sprint variant: four rockets from four
                    // muzzles.
                    FireProjectileInfo fireProjectileInfo2 = fireProjectileInfo;
                    FireProjectileInfo fireProjectileInfo3 = fireProjectileInfo;
                    FireProjectileInfo fireProjectileInfo4 = fireProjectileInfo;
                    FireProjectileInfo fireProjectileInfo5 = fireProjectileInfo;
                    fireProjectileInfo2.position = transform.position;
                    fireProjectileInfo3.position = transform2.position;
                    fireProjectileInfo4.position = transform3.position;
                    fireProjectileInfo5.position = transform4.position;
                    fireProjectileInfo3.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
                    fireProjectileInfo5.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo2);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo3);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo4);
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo5);
                    base.AddRecoil(-0.4f, -0.8f, -0.3f, 0.3f);
                }
                if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
                {
                    EntityState.Destroy(this.chargeEffectLT);
                    EntityState.Destroy(this.chargeEffectRT);
                    EntityState.Destroy(this.chargeEffectLB);
                    EntityState.Destroy(this.chargeEffectRB);
                }
                if (!effectPrefab)
                {
                    effectPrefab = PrefabAPI.InstantiateClone(FireTwinShots.effectPrefab, "Prefabs/Custom/minimuzzle", false);
                    dustEffectPrefab = PrefabAPI.InstantiateClone(FireTwinShots.dustEffectPrefab, "Prefabs/Custom/minidust", false);
                    effectPrefab.transform.localScale = Vector3.one * 0.5f;
                    dustEffectPrefab.transform.localScale = Vector3.one * 0.5f;
                }
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.leftMuzzleTop, false);
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.rightMuzzleTop, false);
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.leftMuzzleBot, false);
                EffectManager.SimpleMuzzleFlash(effectPrefab, base.gameObject, FireTwinShots.rightMuzzleBot, false);
                EffectManager.SimpleMuzzleFlash(dustEffectPrefab, base.gameObject, "Root", false);
                Util.PlaySound(FireTwinShots.attackSoundString, base.gameObject);
                base.PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", this.duration);
                this.hasFired = true;
            }

            // First shard comes out on the release tick, since needleTimer has stayed at 0 while
            // charging. Worked bound: release before 0.8/AS plus 1.1/AS of shards is under 2/AS,
            // so the burst finishes before the state ends.
            while (this.attackType == 1 && this.needleTimer <= 0 && this.needleCounter > 0)
            {
                if (base.isAuthority)
                {
                    Ray aimRay = base.GetAimRay();
                    foundTarget = false;
                    BullseyeSearch search = new BullseyeSearch
                    {
                        searchOrigin = aimRay.origin,
                        searchDirection = aimRay.direction,
                        maxDistanceFilter = 150f,
                        maxAngleFilter = 15f,
                        teamMaskFilter = TeamMask.allButNeutral
                    };
                    search.teamMaskFilter.RemoveTeam(TeamComponent.GetObjectTeam(gameObject));
                    search.sortMode = BullseyeSearch.SortMode.Distance;
                    search.RefreshCandidates();
                    // Nearest enemy hurtbox in the cone, searched again for each shard so homing
                    // follows the current aim.
                    this.target = search.GetResults().FirstOrDefault<HurtBox>();
                    if (this.target)
                    {
                        foundTarget = true;
                    }
                    Quaternion aimRotation = Quaternion.LookRotation(aimRay.direction);
                    if (foundTarget)
                    {
                        if (this.target)
                        {
                            aimRotation = Util.QuaternionSafeLookRotation(this.target.transform.position - aimRay.origin);
                        }
                    }
                    aimRay.direction = Util.ApplySpread(aimRay.direction, 0f, this.maxSpread, 4f, 4f, 0f, 0f);
                    FireProjectileInfo fireProjectileInfo = new FireProjectileInfo();
                    ChildLocator component = base.GetModelTransform().GetComponent<ChildLocator>();
                    Transform transform = component.FindChild("MuzzleLT");
                    Transform transform2 = component.FindChild("MuzzleRT");
                    Transform transform3 = component.FindChild("MuzzleLB");
                    Transform transform4 = component.FindChild("MuzzleRB");

                    if (muzzleIndex == 0)
                    {
                        fireProjectileInfo.position = transform.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLT", true);
                    }
                    if (muzzleIndex == 1)
                    {
                        fireProjectileInfo.position = transform2.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRT", true);
                    }
                    if (muzzleIndex == 2)
                    {
                        fireProjectileInfo.position = transform3.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLB", true);
                    }
                    if (muzzleIndex == 3)
                    {
                        fireProjectileInfo.position = transform4.position;
                        EffectManager.SimpleMuzzleFlash(EntityStates.BrotherMonster.Weapon.FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRB", true);
                    }

                    muzzleIndex++;
                    if (muzzleIndex >= 4)
                    {
                        muzzleIndex = 0;
                    }

                    fireProjectileInfo.rotation = aimRotation;
                    fireProjectileInfo.crit = base.characterBody.RollCrit();
                    fireProjectileInfo.damage = base.characterBody.damage * lightDamage;
                    fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
                    fireProjectileInfo.owner = base.gameObject;
                    fireProjectileInfo.procChainMask = default(ProcChainMask);
                    fireProjectileInfo.force = 0f;
                    fireProjectileInfo.useFuseOverride = false;
                    fireProjectileInfo.useSpeedOverride = false;
                    fireProjectileInfo.target = null;
                    if (foundTarget && target)
                    {
                        // A shard homes only if a live target was found this shot.
                        fireProjectileInfo.target = target.gameObject;
                    }

                    fireProjectileInfo.projectilePrefab = lunarShardPrefab;
                    ProjectileManager.instance.FireProjectile(fireProjectileInfo);
                }
                Util.PlaySound(EntityStates.BrotherMonster.Weapon.FireLunarShards.fireSound, base.gameObject);

                // Same spacing as the sprint variant: 0.1 s divided by attack speed between
                // shards.
                this.needleTimer += 0.1f / this.attackSpeedStat;
                this.needleCounter--;
            }
            // The timer only counts down once the burst has started, so no shard debt builds up
            // during the charge.
            if(this.attackType == 1)
            {
                this.needleTimer -= Time.fixedDeltaTime;
            }

            // Ends after the full duration in either mode, even when the release came late in the
            // charge.
            if (base.isAuthority && base.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }

        }



        /// <summary>
        /// Removes the glows if the state ends while still charging; after a volley or a release
        /// they are already gone.
        /// </summary>
        public override void OnExit()
        {
            if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
            {
                EntityState.Destroy(this.chargeEffectLT);
                EntityState.Destroy(this.chargeEffectRT);
                EntityState.Destroy(this.chargeEffectLB);
                EntityState.Destroy(this.chargeEffectRB);
            }
            base.OnExit();
        }

        /// <summary>
        /// Same minimum interrupt level as the sprint variant.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
