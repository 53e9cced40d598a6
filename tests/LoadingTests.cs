using System.IO;
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace LunarChimera.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void LoadingThePluginRegistersTheSurvivorAndLeavesTheGolemAsItWas()
        {
            SurvivorDef survivor = Game.Load();
            GameObject golem = Resources.Load<GameObject>("Prefabs/CharacterBodies/LunarGolemBody");
            GameObject body = survivor.bodyPrefab;
            CharacterBody stats = body.GetComponent<CharacterBody>();
            Assert.Equal("Lunar Chimera", survivor.name);
            Assert.Contains(body, BodyCatalog.allBodyPrefabs);
            Assert.Equal("Lunar Golem Survivor", body.name);
            // In order: damage, health, armor, regen, move speed, sprint multiplier, crit.
            Assert.Equal(new[] { 12f, 200f, 16f, 1f, 9f, 1.45f, 1f }, new[] { stats.baseDamage, stats.baseMaxHealth, stats.baseArmor, stats.baseRegen, stats.baseMoveSpeed, stats.sprintingSpeedMultiplier, stats.baseCrit });
            Assert.Equal(CharacterBody.BodyFlags.SprintAnyDirection | CharacterBody.BodyFlags.ResistantToAOE, stats.bodyFlags);
            CapsuleCollider golemCapsule = golem.GetComponent<CapsuleCollider>();
            // The survivor's capsule is the golem's scaled by 0.4, as is the display prefab below.
            Assert.Equal(golemCapsule.radius * 0.4f, body.GetComponent<CapsuleCollider>().radius);
            Assert.Equal(golemCapsule.height * 0.4f, body.GetComponent<CapsuleCollider>().height);
            // The camera position is taken from CrocoBody, not from the golem.
            Assert.Equal(Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos, body.GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos);
            Assert.NotEqual(golem.GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos, body.GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos);
            Assert.False(body.GetComponent<SetStateOnHurt>().canBeHitStunned);
            // The golem prefab itself must keep its hit stun, name, four skills and unit scale, so
            // the survivor is built without changing it.
            Assert.True(golem.GetComponent<SetStateOnHurt>().canBeHitStunned);
            Assert.Equal("LunarGolemBody", golem.name);
            Assert.Equal(4, golem.GetComponents<GenericSkill>().Length);
            Assert.Equal(Vector3.one, golem.GetComponent<ModelLocator>().modelBaseTransform.localScale);
            Assert.Equal(Vector3.one * 0.4f, survivor.displayPrefab.transform.localScale);
            Assert.NotNull(survivor.displayPrefab.GetComponent<NetworkIdentity>());

            GameObject model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
            SkinDef skin = model.GetComponent<ModelSkinController>().skins.Single();
            Assert.Equal("skinChimeraDefault", skin.name);
            Assert.Same(model, skin.rootObject);
            Assert.Equal(new Color(0.55f, 0.7f, 0.8f), skin.icon.texture.GetPixel(64, 127));
            Assert.Equal(new Color(0.3f, 0.4f, 0.45f), skin.icon.texture.GetPixel(0, 64));

            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            GenericSkill[] slots = { skillLocator.primary, skillLocator.secondary, skillLocator.utility, skillLocator.special };
            // Slot order must match the order of the GenericSkill components on the body.
            Assert.Equal(slots, body.GetComponents<GenericSkill>());
            Assert.Equal(4, slots.Select(slot => slot.skillFamily).Distinct().Count());
            SkillFamily.Variant[] variants = slots.SelectMany(slot => slot.skillFamily.variants).ToArray();
            // Listed slot by slot: two primary variants, then one secondary, one utility and two
            // special. The skill tests pick variants by these indices.
            Assert.Equal(new[] { "Lunar Artillery (Charge)", "Lunar Artillery (Mobile)", "Impact", "Agility", "Purifying Rain", "Crush" }, variants.Select(variant => variant.skillDef.skillNameToken));
            Assert.All(slots, slot => Assert.Contains(slot.skillFamily, SkillCatalog.allSkillFamilies));
            Assert.All(variants, variant => Assert.Contains(variant.skillDef, SkillCatalog.allSkillDefs));
            Assert.All(variants, variant => Assert.Contains(variant.skillDef.activationState.stateType, EntityStateCatalog.allStateTypes));
            // Impact's icon: the pixel at x 5, y 3 is the string's 53rd digit, 4, in the palette.
            Texture2D impactIcon = skillLocator.secondary.skillFamily.variants[0].skillDef.icon.texture;
            Assert.Equal((16, 16), (impactIcon.width, impactIcon.height));
            Assert.Equal(new Color(0.45f, 0.7f, 0.8f), impactIcon.GetPixel(5, 3));
        }

        [Fact]
        public void TheFirstStartWritesTheConfigAndAnEditedValueIsBoundAndUsed()
        {
            Game.Load();
            string written = File.ReadAllText(Game.ConfigPath);
            // On a first start the file holds the defaults, and -1 for a debuff type means the
            // skill's own default.
            Assert.StartsWith("[Lunar Chimera]", written);
            foreach (string setting in new[] { "Light Attack Damage Scale = 1", "Heavy Attack Damage Scale = 1", "Secondary Attack Damage Scale = 1", "Secondary Attack Debuff Type = -1", "Special Attack Damage Scale = 1", "Special Attack Debuff Type = -1" })
            {
                Assert.Contains(setting, written);
            }
            Assert.Contains("## Default value is 1. 0.5 would be half damage, 2 would be double damage.\n", written);
            Assert.Contains("## 0=None, 1=Cripple, 2=Tar, 3=Reaver Nullify, 4=Rex Weaken, 5=Shock, 6=Expose, -1=Default\n", written);

            // Heavy becomes 2 and special debuff 3. The unparseable light value must fall back to
            // 1 and be written back as 1.
            SurvivorDef survivor = Game.Load(written.Replace("Heavy Attack Damage Scale = 1", "Heavy Attack Damage Scale = 2").Replace("Light Attack Damage Scale = 1", "Light Attack Damage Scale = abc").Replace("Special Attack Debuff Type = -1", "Special Attack Debuff Type = 3"));
            Assert.Equal(2f, LunarChimera.configPrimaryHDamage.Value);
            Assert.Equal(3, LunarChimera.configSpecialDebuff.Value);
            Assert.Equal(1f, LunarChimera.configPrimaryLDamage.Value);
            string rewritten = File.ReadAllText(Game.ConfigPath);
            Assert.Contains("Heavy Attack Damage Scale = 2", rewritten);
            Assert.Contains("Light Attack Damage Scale = 1", rewritten);
            Game.Play(survivor, skills => skills.primary, 0);
            // Holding the charge fires rockets, which use the heavy scale: 30 at scale 1, so 60 at
            // scale 2.
            Assert.All(Game.Shots<FireProjectileInfo>(), rocket => Assert.Equal(60f, rocket.shot.damage, 3));
        }
    }
}
