// Stand-in for the game's RoR2 assembly: the run, scenes, the director, spawn cards, prices and random numbers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public class Run : MonoBehaviour
    {
        public static Run instance;
        public ulong seed;
        public int stageClearCount;
        public float difficultyCoefficient = 1f;

        /// <summary>
        /// The game raises the coefficient to the 1.25 power before scaling, but this stub scales
        /// linearly, so 25 at 1.5 gives 37.
        /// </summary>
        public int GetDifficultyScaledCost(int baseCost) => (int)(baseCost * difficultyCoefficient);
    }

    public class InfiniteTowerRun : Run { }

    public enum SceneType { Stage, Intermission }

    public class SceneDef : ScriptableObject
    {
        public string cachedName;
        public SceneType sceneType;
        public bool isFinalStage;
    }

    public static class SceneCatalog
    {
        public static SceneDef mostRecentSceneDef;
    }

    public class SceneDirector : MonoBehaviour
    {
        public static event Action<SceneDirector> onPostPopulateSceneServer;

        public void PostPopulateScene() => onPostPopulateSceneServer?.Invoke(this);
    }

    public class SpawnCard : ScriptableObject
    {
        public GameObject prefab;
    }

    public class InteractableSpawnCard : SpawnCard { }

    public enum CostTypeIndex { None, Money }

    public class PurchaseInteraction : MonoBehaviour
    {
        public CostTypeIndex costType;
        public int cost;

        public int Networkcost { set => cost = value; }
    }

    public class DirectorPlacementRule
    {
        public PlacementMode placementMode;

        public enum PlacementMode { Random }
    }

    public class DirectorSpawnRequest
    {
        public readonly SpawnCard spawnCard;
        public readonly Xoroshiro128Plus rng;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            this.spawnCard = spawnCard;
            this.rng = rng;
        }
    }

    public class DirectorCore : MonoBehaviour
    {
        public static DirectorCore instance;
        public int room;
        private readonly HashSet<int> taken = new HashSet<int>();

        // The request's rng picks a spot; a taken spot rejects the try.
        public GameObject TrySpawnObject(DirectorSpawnRequest request) =>
            taken.Count < room && taken.Add(request.rng.RangeInt(0, room)) ? Instantiate(request.spawnCard.prefab) : null;
    }

    public class Xoroshiro128Plus
    {
        private readonly System.Random random;

        /// <summary>
        /// Backed by System.Random here, so a seed's numbers differ from the game's xoroshiro128+
        /// sequence.
        /// </summary>
        public Xoroshiro128Plus(ulong seed) => random = new System.Random(seed.GetHashCode());

        public int RangeInt(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }
}
