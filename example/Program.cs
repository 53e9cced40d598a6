// Does the part of BepInEx and the game that no registry serves, on the stand-ins in stubs/: loads the plug-in as
// BepInEx's chainloader does, collects what it registered as the game does at start, spawns the survivor's body and
// runs the skill that the command line names on it.
// dotnet run --project example -- [SLOT [VARIANT]] [sprint] [release] [move=X,Z] [enemy=X,Y,Z]
using System;
using System.Globalization;
using System.Linq;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

// Turns the command-line words into settings, starts the plug-in and takes the last collected
// survivor with its four skill slots. With no slot named, it prints the body's stats, each slot's
// variants and the configured values, then stops. Otherwise it resets the world and spawns the
// body at the origin with its sprint, button and move input set, plus an enemy if one is asked
// for. It then runs the chosen skill through World.RunSkill and prints each recorded projectile or
// blast, then where the body and its camera ended.
string slot = null;
int variant = 0;
bool sprint = false;
bool release = false;
Vector3 move = Vector3.zero;
Vector3? enemy = null;
foreach (string arg in args)
{
    // The text after the first '=' is split at commas and read with the invariant culture, so
    // "move=1.5,-2" gives [1.5, -2] in any locale. A word without '=' leaves null, and a
    // non-number after '=' throws FormatException before any test below.
    float[] numbers = arg.Contains('=') ? arg.Substring(arg.IndexOf('=') + 1).Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray() : null;
    if (arg == "sprint") sprint = true;
    else if (arg == "release") release = true;
    else if (arg.StartsWith("move=")) move = new Vector3(numbers[0], 0f, numbers[1]);
    else if (arg.StartsWith("enemy=")) enemy = new Vector3(numbers[0], numbers[1], numbers[2]);
    else if (int.TryParse(arg, out int index)) variant = index;
    else slot = arg;
}

LunarChimera.LunarChimera plugin = new GameObject("BepInEx_Manager").AddComponent<LunarChimera.LunarChimera>();
SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.Last();
SkillLocator skillLocator = survivor.bodyPrefab.GetComponent<SkillLocator>();
GenericSkill[] slots = { skillLocator.primary, skillLocator.secondary, skillLocator.utility, skillLocator.special };
string[] slotNames = { "primary", "secondary", "utility", "special" };

if (slot == null)
{
    CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
    Console.WriteLine($"Survivor: {survivor.name}, body \"{body.name}\" (in the body catalog: {BodyCatalog.allBodyPrefabs.Contains(survivor.bodyPrefab)})");
    Console.WriteLine($"Stats: damage {body.baseDamage}, health {body.baseMaxHealth}, armour {body.baseArmor}, regen {body.baseRegen}, move speed {body.baseMoveSpeed}, sprint x{body.sprintingSpeedMultiplier}, crit {body.baseCrit}, flags {body.bodyFlags}");
    for (int i = 0; i < slots.Length; i++)
    {
        foreach (var (skillVariant, index) in slots[i].skillFamily.variants.Select((v, n) => (v, n)))
        {
            Sprite icon = skillVariant.skillDef.icon;
            Console.WriteLine($"{slotNames[i]} {index}: {skillVariant.viewableNode.name} - {skillVariant.skillDef.skillDescriptionToken.Replace("\r\n", " ")} (icon {icon.texture.width}x{icon.texture.height})");
        }
    }
    Console.WriteLine($"Config: {plugin.Config.ConfigFilePath}");
    Console.WriteLine($"  light damage x{LunarChimera.LunarChimera.configPrimaryLDamage.Value}, heavy damage x{LunarChimera.LunarChimera.configPrimaryHDamage.Value}, secondary damage x{LunarChimera.LunarChimera.configSecondaryDamage.Value}, secondary debuff {LunarChimera.LunarChimera.configSecondaryDebuff.Value}, special damage x{LunarChimera.LunarChimera.configSpecialDamage.Value}, special debuff {LunarChimera.LunarChimera.configSpecialDebuff.Value}");
    return;
}

// slotNames and slots share their order, so "utility" maps to index 2. An unknown slot name gives
// -1, and that throws IndexOutOfRangeException, as does a variant past the family's end.
SkillDef skillDef = slots[Array.IndexOf(slotNames, slot)].skillFamily.variants[variant].skillDef;
World.Clear();
GameObject player = World.SpawnBody(survivor.bodyPrefab, Vector3.zero);
player.GetComponent<CharacterBody>().isSprinting = sprint;
// The primary button is held for the whole run unless "release" was given.
player.GetComponent<InputBankTest>().skill1.down = !release;
player.GetComponent<InputBankTest>().moveVector = move;
if (enemy.HasValue)
{
    World.SpawnEnemy(enemy.Value);
}
Console.WriteLine($"{skillDef.skillNameToken} ({slot} {variant}){(sprint ? ", sprinting" : "")}{(release ? ", released" : "")}");
float seconds = World.RunSkill(player, skillDef, 15f);
foreach ((float time, object shot) in World.shots)
{
    // Entries come from the stubs' ProjectileManager.FireProjectile and BlastAttack.Fire, which
    // add these two kinds; any other entry is skipped.
    if (shot is FireProjectileInfo projectile)
    {
        ProjectileImpactExplosion explosion = projectile.projectilePrefab.GetComponent<ProjectileImpactExplosion>();
        // Child details appear only when the prefab has a ProjectileImpactExplosion with
        // fireChildren set; the implicit bool of a UnityEngine.Object is false for a missing
        // component.
        string child = explosion && explosion.fireChildren ? $", child {explosion.childrenProjectilePrefab.name} ({explosion.childrenProjectilePrefab.GetComponent<ProjectileDamage>().damageType})" : "";
        Console.WriteLine($"{time:0.000}s projectile {projectile.projectilePrefab.name}: damage {projectile.damage:0.###}, type {projectile.projectilePrefab.GetComponent<ProjectileDamage>()?.damageType.ToString() ?? "-"}, at {projectile.position} toward {projectile.rotation * Vector3.forward}, target {(projectile.target ? projectile.target.name : "none")}{child}");
    }
    else if (shot is BlastAttack blast)
    {
        Console.WriteLine($"{time:0.000}s blast: damage {blast.baseDamage:0.###}, type {blast.damageType}, at {blast.position}, radius {blast.radius}");
    }
}
Console.WriteLine($"Ended after {seconds:0.000}s at {player.transform.position}, camera {player.GetComponent<CameraTargetParams>().idealLocalCameraPos}");
