/*
 * After the scene director finishes populating a normal stage on the server, rolls a turret target
 * from the configured Minimum–Maximum range and adds turrets from a spawn card loaded through
 * Addressables. The spawn card is loaded lazily on first use and cached. Existing turrets are
 * found by matching object names against the card's prefab name, and they are subtracted from the
 * target when CountNaturalTurrets is on. A single seeded random generator drives both the roll and
 * every placement attempt. Each turret placed this way has its gold cost scaled to the run's
 * difficulty.
 */
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace GuaranteedTurrets
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class GuaranteedTurretsPlugin : BaseUnityPlugin
    {
        public const string PluginAuthor = "Quillmoss";
        public const string PluginName = "GuaranteedTurrets";
        public const string PluginVersion = "1.0.1";
        /// <summary>
        /// Joins author and name with a dot to form the plugin's unique identifier.
        /// </summary>
        public const string PluginGUID = PluginAuthor + "." + PluginName;

        private const string TurretSpawnCardKey = "RoR2/Base/Drones/iscBrokenTurret1.asset";

        // Each target turret gets this many random tries because terrain and existing
        // props can reject an attempt.
        private const int SpawnAttemptsPerTurret = 10;

        private ConfigEntry<int> minimumTurrets;
        private ConfigEntry<int> maximumTurrets;
        private ConfigEntry<bool> countNaturalTurrets;
        private InteractableSpawnCard turretCard;
        /// <summary>
        /// Stays set after the first failed load so later stages neither retry the load nor log the
        /// error again.
        /// </summary>
        private bool turretCardLoadFailed;

        private void Awake()
        {
            minimumTurrets = Config.Bind(
                "Turrets",
                "Minimum",
                2,
                new ConfigDescription(
                    "Every normal stage is guaranteed at least this many Gunner Turrets.", 
                    new AcceptableValueRange<int>(0, 50)
                )
            );
            maximumTurrets = Config.Bind(
                "Turrets",
                "Maximum",
                4,
                new ConfigDescription(
                    "Each stage rolls a random target between Minimum and Maximum (inclusive). " +
                    "Set it equal to Minimum for a fixed count. Values below Minimum are treated as Minimum.", 
                    new AcceptableValueRange<int>(0, 50)
                )
            );
            countNaturalTurrets = Config.Bind(
                "Turrets",
                "CountNaturalTurrets",
                true,
                "If true, turrets the game spawned on its own count toward the target, so only the " +
                "missing ones are added. If false, the rolled amount is always added on top of natural spawns. " +
                "Natural turrets are never removed."
            );

            // This is a static event, so OnDestroy must unsubscribe or the event would keep
            // calling into a destroyed plugin.
            SceneDirector.onPostPopulateSceneServer += OnPostPopulateSceneServer;
        }

        private void OnDestroy()
        {
            SceneDirector.onPostPopulateSceneServer -= OnPostPopulateSceneServer;
        }

        // Server-side so the multiplayer host spawns them and clients see them too.
        private void OnPostPopulateSceneServer(SceneDirector sceneDirector)
        {
            if (!NetworkServer.active || !Run.instance || !DirectorCore.instance || !IsNormalStage())
            {
                return;
            }

            InteractableSpawnCard card = GetTurretCard();
            if (!card)
            {
                return;
            }

            int minimum = minimumTurrets.Value;
            // A Maximum below Minimum is raised to match, so with Minimum 3 and Maximum 1 the
            // target is always 3.
            int maximum = Math.Max(minimum, maximumTurrets.Value);

            // Seeded from the run seed, so the total is deterministic per stage.
            Xoroshiro128Plus rng = new Xoroshiro128Plus(Run.instance.seed + (ulong)Run.instance.stageClearCount);
            // The upper bound is exclusive, so Minimum 2 and Maximum 4 call RangeInt(2, 5), which
            // gives 2, 3 or 4. The same generator then feeds the placement attempts, so positions
            // also follow from the seed.
            int target = rng.RangeInt(minimum, maximum + 1);
            int existing = CountTurrets(card);

            // If natural turrets already exceed the target, the result is negative and the loop
            // never runs. For example, target 3 with 5 existing gives -2, nothing is added and
            // nothing is removed.
            int toSpawn = countNaturalTurrets.Value ? target - existing : target;
            int spawned = 0;
            for (int i = 0; i < toSpawn; i++)
            {
                if (TrySpawnTurret(card, rng))
                {
                    spawned++;
                }
            }

            Logger.LogInfo(
                $"{SceneCatalog.mostRecentSceneDef.cachedName}: rolled {target} (range {minimum}-{maximum}), " +
                $"{existing} natural, spawned {spawned}" +
                (spawned < toSpawn ? $" of {toSpawn} (no room for the rest)" : "")
            );
        }

        // Skips InfiniteTowerRun, non-stage scenes and the final stage.
        private static bool IsNormalStage()
        {
            // Simulacrum runs are excluded before the scene is checked, whatever their scene type.
            if (Run.instance is InfiniteTowerRun)
            {
                return false;
            }

            SceneDef scene = SceneCatalog.mostRecentSceneDef;
            // Guards against a missing scene definition before reading its type.
            return scene && scene.sceneType == SceneType.Stage && !scene.isFinalStage;
        }

        private InteractableSpawnCard GetTurretCard()
        {
            if (!turretCard && !turretCardLoadFailed)
            {
                try
                {
                    // Blocks until the asset is loaded. The cached field keeps this wait to the
                    // first populated stage.
                    turretCard = Addressables.LoadAssetAsync<InteractableSpawnCard>(TurretSpawnCardKey)
                                             .WaitForCompletion();
                }
                catch (Exception e)
                {
                    Logger.LogError(e);
                }

                if (!turretCard)
                {
                    turretCardLoadFailed = true;
                    Logger.LogError($"Could not load the Gunner Turret spawn card from '{TurretSpawnCardKey}'. No turrets will be added.");
                }
            }

            return turretCard;
        }

        private static int CountTurrets(InteractableSpawnCard card)
        {
            // Unity names instantiated copies after their prefab, usually with a "(Clone)" suffix,
            // so a prefix match finds both natural and added turrets.
            string turretName = card.prefab.name;
            int count = 0;
            foreach (PurchaseInteraction interaction in UnityEngine.Object.FindObjectsOfType<PurchaseInteraction>())
            {
                if (interaction.gameObject.name.StartsWith(turretName, StringComparison.Ordinal))
                {
                    count++;
                }
            }

            return count;
        }

        // Random placement over the whole navmesh.
        private static bool TrySpawnTurret(InteractableSpawnCard card, Xoroshiro128Plus rng)
        {
            DirectorPlacementRule placement = new DirectorPlacementRule
            {
                placementMode = DirectorPlacementRule.PlacementMode.Random
            };

            for (int i = 0; i < SpawnAttemptsPerTurret; i++)
            {
                // Each retry builds a fresh request from the shared generator, so every attempt
                // draws a new random position. After SpawnAttemptsPerTurret failures the turret is
                // given up.
                GameObject spawned = DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(card, placement, rng));
                if (spawned)
                {
                    ScaleCostLikeSceneDirector(spawned);
                    return true;
                }
            }

            return false;
        }

        // Scales gold-priced interactables with stage difficulty.
        private static void ScaleCostLikeSceneDirector(GameObject interactable)
        {
            PurchaseInteraction purchaseInteraction = interactable.GetComponent<PurchaseInteraction>();
            // Only gold-priced interactables are scaled. Other cost types keep the value from the
            // prefab.
            if (purchaseInteraction && purchaseInteraction.costType == CostTypeIndex.Money)
            {
                // Writes through the networked setter so that clients receive the scaled cost as
                // well.
                purchaseInteraction.Networkcost = Run.instance.GetDifficultyScaledCost(purchaseInteraction.cost);
            }
        }
    }
}
