/*
 * Each test loads the survivor, plays one skill variant through the Game helper, and then checks
 * the recorded shots and the body's state afterwards. Game.Shots<T>() yields entries that pair a
 * shot of type T with the time it was fired, and Game.Ended gives the time the skill finished. The
 * private helpers hold the checks that several tests share: the rocket volley, the shard burst,
 * and prefab reuse between casts.
 */
using System.Linq;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

namespace LunarChimera.Tests
{
    public class SkillTests
    {
        /// <summary>
        /// Checks a rocket volley: one rocket per muzzle, all with the same prefab and 30 damage,
        /// all fired between 0.8 and 0.82 seconds.
        /// </summary>
        private static void AssertRocketsFromTheMuzzles(GameObject body)
        {
            var rockets = Game.Shots<FireProjectileInfo>();
            ChildLocator muzzles = body.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>();
            // Comparing two sequences checks the count and the order, so there must be exactly
            // four rockets and they must appear in the order LT, RT, LB, RB.
            Assert.Equal(new[] { "MuzzleLT", "MuzzleRT", "MuzzleLB", "MuzzleRB" }.Select(muzzle => muzzles.FindChild(muzzle).position), rockets.Select(rocket => rocket.shot.position));
            Assert.All(rockets, rocket => Assert.Equal("Assets/Custom/SoulRocketProjectile", rocket.shot.projectilePrefab.name));
            Assert.All(rockets, rocket => Assert.Equal(30f, rocket.shot.damage, 3));
            Assert.All(rockets, rocket => Assert.InRange(rocket.time, 0.8f, 0.82f));
        }

        // A skill fires the prefab that it cloned on its first cast, not a new clone each cast.
        private static void AssertSamePrefabOnTheNextCast(System.Action cast)
        {
            // This reads the first shot of whatever was played last, so the caller must have just
            // played the same skill. Assert.Same then demands the same object reference, not just
            // an equal one.
            GameObject first = Game.Shots<FireProjectileInfo>().First().shot.projectilePrefab;
            cast();
            Assert.Same(first, Game.Shots<FireProjectileInfo>().First().shot.projectilePrefab);
        }

        /// <summary>
        /// The expected damage is 12 × 0.0625 = 0.75 per shard, checked to three decimal places.
        /// </summary>
        private static void AssertTwelveShards()
        {
            var shards = Game.Shots<FireProjectileInfo>();
            Assert.Equal(12, shards.Count);
            Assert.All(shards, shard => Assert.Equal("Assets/Custom/LunarShardProjectile", shard.shot.projectilePrefab.name));
            Assert.All(shards, shard => Assert.Equal(12f * 0.0625f, shard.shot.damage, 3));
            // Skip(1).Zip pairs each shard with the one before it, so 12 shards give 11 gaps, and
            // each gap must fall between 0.09 and 0.12 seconds.
            Assert.All(shards.Skip(1).Zip(shards, (shard, previous) => shard.time - previous.time), gap => Assert.InRange(gap, 0.09f, 0.12f));
        }

        [Fact]
        public void ChargeHeldFiresFourRocketsFromTheMuzzlesWhenCharged()
        {
            SurvivorDef survivor = Game.Load();
            // No setup action is passed here, unlike the early-release test, which clears
            // skill1.down.
            GameObject body = Game.Play(survivor, skills => skills.primary, 0);
            AssertRocketsFromTheMuzzles(body);
            Assert.InRange(Game.Ended, 2f, 2.02f);
            AssertSamePrefabOnTheNextCast(() => Game.Play(survivor, skills => skills.primary, 0));
        }

        [Fact]
        public void ChargeReleasedEarlyFiresTwelveShards()
        {
            // Clearing skill1.down in the setup action lets go of the button, which is what
            // "released early" means in this test.
            Game.Play(Game.Load(), skills => skills.primary, 0, body => body.GetComponent<InputBankTest>().skill1.down = false);
            AssertTwelveShards();
        }

        [Fact]
        public void MobileFiresRocketsStandingAndShardsSprinting()
        {
            SurvivorDef survivor = Game.Load();
            GameObject standing = Game.Play(survivor, skills => skills.primary, 1);
            AssertRocketsFromTheMuzzles(standing);
            // The same variant as the standing cast, but with isSprinting set, must produce the
            // shard burst instead of rockets.
            Game.Play(survivor, skills => skills.primary, 1, body => body.GetComponent<CharacterBody>().isSprinting = true);
            AssertTwelveShards();
            AssertSamePrefabOnTheNextCast(() => Game.Play(survivor, skills => skills.primary, 1, body => body.GetComponent<CharacterBody>().isSprinting = true));
        }

        /// <summary>
        /// The first enemy lies almost straight ahead. The second sits at about 45° horizontally
        /// (30 right, 30 forward), outside the 15° cone. The third is about 160 m away, beyond 150
        /// m.
        /// </summary>
        [Theory]
        [InlineData(2f, 4f, 30f, true)]
        [InlineData(30f, 5.5f, 30f, false)]
        [InlineData(0f, 5.5f, 160f, false)]
        public void ShardsTargetAnEnemyWithin150MetresAnd15DegreesAndElseFlyStraight(float x, float y, float z, bool targeted)
        {
            GameObject body = Game.Play(Game.Load(), skills => skills.primary, 0, released =>
            {
                released.GetComponent<InputBankTest>().skill1.down = false;
                World.SpawnEnemy(new Vector3(x, y, z));
            });
            var shards = Game.Shots<FireProjectileInfo>();
            Assert.Equal(12, shards.Count);
            Vector3 toEnemy = new Vector3(x, y, z) - body.GetComponent<CharacterBody>().aimOrigin;
            // Untargeted shards must have a null target. Targeted ones must point at the spawned
            // enemy, whose object is named "Monster".
            Assert.All(shards, shard => Assert.Equal(targeted ? "Monster" : null, shard.shot.target?.name));
            // Each shard must aim within 0.1° of the line from aimOrigin to the enemy, or of world
            // forward when nothing is targeted.
            Assert.All(shards, shard => Assert.InRange(Vector3.Angle(targeted ? toEnemy : Vector3.forward, shard.shot.rotation * Vector3.forward), 0f, 0.1f));
        }

        [Fact]
        public void ImpactLeapsAndCrushesWhatIsBelowOnLanding()
        {
            Game.Play(Game.Load(), skills => skills.secondary, 0);
            var blast = Game.Shots<BlastAttack>().Single();
            Assert.Equal(144f, blast.shot.baseDamage, 3);
            Assert.Equal(12f, blast.shot.radius);
            Assert.Equal(DamageType.Freeze2s | DamageType.Stun1s, blast.shot.damageType);
            // The blast must land at the world origin, directly under the leap.
            Assert.Equal(Vector3.zero, blast.shot.position);
            Assert.InRange(blast.time, 0.55f, 1f);
            // The skill must end 0.09 to 0.12 seconds after the blast.
            Assert.InRange(Game.Ended - blast.time, 0.09f, 0.12f);
        }

        [Fact]
        public void ImpactThatNeverLandsEndsAtFiveSecondsWithNoBlast()
        {
            // At a 2000 m start height the fall cannot finish. World.shots must then be empty,
            // with no shot of any type, and the skill ends on its five-second limit.
            Game.Play(Game.Load(), skills => skills.secondary, 0, height: 2000f);
            Assert.Empty(World.shots);
            Assert.InRange(Game.Ended, 5f, 5.02f);
        }

        /// <summary>
        /// Settings -1 and 1 both map to Freeze2s and 0 maps to Generic. Both configs get the same
        /// value, so each case checks the secondary and the special together.
        /// </summary>
        [Theory]
        [InlineData(-1, DamageType.Freeze2s)]
        [InlineData(0, DamageType.Generic)]
        [InlineData(1, DamageType.Freeze2s)]
        [InlineData(2, DamageType.BleedOnHit)]
        [InlineData(3, DamageType.Shock5s)]
        [InlineData(4, DamageType.WeakOnHit)]
        [InlineData(5, DamageType.CrippleOnHit)]
        [InlineData(6, DamageType.SlowOnHit)]
        public void EachDebuffSettingGivesItsDamageType(int setting, DamageType debuff)
        {
            SurvivorDef survivor = Game.Load();
            // The settings are changed after Game.Load and before Play, so these cases pass only
            // if the value is read no earlier than that.
            LunarChimera.configSecondaryDebuff.Value = setting;
            LunarChimera.configSpecialDebuff.Value = setting;
            Game.Play(survivor, skills => skills.secondary, 0);
            // Each skill adds its own fixed flag on top of the debuff: Stun1s on the blast,
            // BypassBlock on the orb, and NonLethal on the orb's child projectile.
            Assert.Equal(debuff | DamageType.Stun1s, Game.Shots<BlastAttack>().Single().shot.damageType);
            Game.Play(survivor, skills => skills.special, 0);
            GameObject orb = Game.Shots<FireProjectileInfo>().First().shot.projectilePrefab;
            Assert.Equal(debuff | DamageType.BypassBlock, orb.GetComponent<ProjectileDamage>().damageType);
            Assert.Equal(debuff | DamageType.NonLethal, orb.GetComponent<ProjectileImpactExplosion>().childrenProjectilePrefab.GetComponent<ProjectileDamage>().damageType);
        }

        [Fact]
        public void AgilityDashesAlongTheMoveDirectionOrForward()
        {
            SurvivorDef survivor = Game.Load();
            // With move input toward -x, the dash must end 5 to 20 m along -x with no change in z.
            GameObject moving = Game.Play(survivor, skills => skills.utility, 0, body => body.GetComponent<InputBankTest>().moveVector = new Vector3(-1f, 0f, 0f));
            Assert.InRange(Game.Ended, 0.29f, 0.32f);
            Assert.InRange(moving.transform.position.x, -20f, -5f);
            Assert.Equal(0f, moving.transform.position.z, 3);
            // With no move input, the dash goes along +z instead, with x left at zero.
            GameObject standing = Game.Play(survivor, skills => skills.utility, 0);
            Assert.InRange(standing.transform.position.z, 5f, 20f);
            Assert.Equal(0f, standing.transform.position.x, 3);
        }

        [Fact]
        public void PurifyingRainHoversAndFiresFourOrbsCarryingTheFirePillar()
        {
            SurvivorDef survivor = Game.Load();
            GameObject body = Game.Play(survivor, skills => skills.special, 0);
            var orbs = Game.Shots<FireProjectileInfo>();
            Assert.Equal(4, orbs.Count);
            // Four distinct fire times mean the orbs are staggered rather than fired in one
            // volley.
            Assert.Equal(4, orbs.Select(orb => orb.time).Distinct().Count());
            Assert.All(orbs, orb => Assert.InRange(orb.time, 1f, 3f));
            Assert.All(orbs, orb => Assert.Equal(24f, orb.shot.damage, 3));
            Assert.All(orbs, orb => Assert.Equal("Prefabs/Custom/FirePillar", orb.shot.projectilePrefab.GetComponent<ProjectileImpactExplosion>().childrenProjectilePrefab.name));
            Assert.InRange(Game.Ended, 3f, 3.1f);
            // The body must still be hovering more than 5 m up, and the camera must sit above it
            // and more than 8 m behind.
            Assert.True(body.transform.position.y > 5f);
            Vector3 camera = body.GetComponent<CameraTargetParams>().idealLocalCameraPos;
            Assert.True(camera.y > 0f && camera.z < -8f);
            AssertSamePrefabOnTheNextCast(() => Game.Play(survivor, skills => skills.special, 0));
        }

        [Fact]
        public void CrushLeapsAndOnLandingFiresABlastAndSixteenMoonWaves()
        {
            SurvivorDef survivor = Game.Load();
            Game.Play(survivor, skills => skills.special, 1);
            var blast = Game.Shots<BlastAttack>().Single();
            // The expected blast damage is 12 × 28 = 336.
            Assert.Equal(12f * 28f, blast.shot.baseDamage, 3);
            Assert.Equal(18f, blast.shot.radius);
            Assert.Equal(DamageType.Freeze2s | DamageType.Stun1s | DamageType.BypassBlock, blast.shot.damageType);
            Assert.Equal(Vector3.zero, blast.shot.position);
            // The blast must come later than 1.125 + 0.1 = 1.225 seconds into the skill.
            Assert.True(blast.time > 1.125f + 0.1f);
            Assert.InRange(Game.Ended - blast.time, 0.99f, 1.02f);
            var waves = Game.Shots<FireProjectileInfo>();
            Assert.Equal(16, waves.Count);
            Assert.All(waves, wave => Assert.Equal(blast.time, wave.time));
            Assert.All(waves, wave => Assert.Equal("Prefabs/Custom/MoonWave", wave.shot.projectilePrefab.name));
            // Sixteen waves spaced 22.5° apart in sequence span 16 × 22.5 = 360°, a full ring.
            Assert.All(waves.Skip(1).Zip(waves, (wave, previous) => Vector3.Angle(previous.shot.rotation * Vector3.forward, wave.shot.rotation * Vector3.forward)), angle => Assert.Equal(22.5f, angle, 2));
            AssertSamePrefabOnTheNextCast(() => Game.Play(survivor, skills => skills.special, 1));
        }
    }
}
