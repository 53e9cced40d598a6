using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LunarChimera.Tests
{
    // Loads the plug-in as BepInEx does and runs a registered skill on a spawned body, as the example does.
    internal static class Game
    {
        public static string ConfigPath => Path.Combine("BepInEx", "config", "com.Taldatia.LunarChimera.cfg");

        public static float Ended { get; private set; }

        public static SurvivorDef Load(string config = null)
        {
            // A fresh folder per load keeps an earlier test's config file from being read back.
            string folder = Path.Combine(Path.GetTempPath(), "LunarChimeraTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
            // The current directory is process-wide and ConfigPath is relative to it, which is why
            // the assembly runs tests one at a time.
            Directory.SetCurrentDirectory(folder);
            if (config != null)
            {
                File.WriteAllText(ConfigPath, config);
            }
            // Adding the component loads the plug-in, and its survivor is taken to be the last one
            // registered.
            new GameObject("BepInEx_Manager").AddComponent<LunarChimera>();
            return SurvivorCatalog.allSurvivorDefs.Last();
        }

        public static GameObject Play(SurvivorDef survivor, Func<SkillLocator, GenericSkill> slot, int variant, Action<GameObject> input = null, float height = 0f)
        {
            World.Clear();
            GameObject body = World.SpawnBody(survivor.bodyPrefab, new Vector3(0f, height, 0f));
            // The button is held before input runs, so a callback can release it.
            body.GetComponent<InputBankTest>().skill1.down = true;
            input?.Invoke(body);
            Ended = World.RunSkill(body, slot(survivor.bodyPrefab.GetComponent<SkillLocator>()).skillFamily.variants[variant].skillDef, 15f);
            return body;
        }

        public static List<(float time, T shot)> Shots<T>()
        {
            return World.shots.Where(fired => fired.shot is T).Select(fired => (fired.time, (T)fired.shot)).ToList();
        }
    }
}
