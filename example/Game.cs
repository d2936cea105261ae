// The host's part: loads the plug-in as BepInEx would and plays one run's stages as the game would.
// Arguments: SEED STAGE..., each STAGE name:natural:room[:Intermission|:final].
using GuaranteedTurrets;
using RoR2;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

public static class Game
{
    /// <summary>
    /// Built by Start and used by PlayStage for natural turrets, so Start must come first.
    /// </summary>
    private static InteractableSpawnCard turretCard;

    public static void Main(string[] args)
    {
        GameObject plugin = Start(ulong.Parse(args[0]));
        foreach (string stage in args.Skip(1))
        {
            Console.WriteLine(PlayStage(stage));
        }

        UnityEngine.Object.Destroy(plugin);
    }

    public static GameObject Start(ulong seed)
    {
        GameObject prefab = new GameObject("Turret1Broken");
        PurchaseInteraction purchase = prefab.AddComponent<PurchaseInteraction>();
        purchase.costType = CostTypeIndex.Money;
        purchase.cost = 25;
        turretCard = new InteractableSpawnCard { prefab = prefab };
        // Registered under this key, so Addressables.LoadAssetAsync with it returns this card.
        Addressables.assets["RoR2/Base/Drones/iscBrokenTurret1.asset"] = turretCard;
        NetworkServer.active = true;
        Run.instance = new Run { seed = seed };

        GameObject plugin = new GameObject("BepInEx_Manager");
        // Adding it constructs the plug-in, which reads its config file, then sends it Awake.
        plugin.AddComponent<GuaranteedTurretsPlugin>();
        return plugin;
    }

    public static string PlayStage(string stage)
    {
        // The trailing colon keeps parts[3] present: "a:0:20" gives a, 0, 20 and an empty fourth
        // part, which makes a plain stage.
        string[] parts = (stage + ":").Split(':');
        int room = int.Parse(parts[2]);
        // Capped at room because each turret needs a distinct slot, so a higher count would keep
        // the loop below running forever; "a:5:2" places 2.
        int natural = Math.Min(int.Parse(parts[1]), room);
        // Clearing drops the last stage's objects, so the price list counts only this stage.
        GameObject.ClearScene();
        SceneCatalog.mostRecentSceneDef = new SceneDef
        {
            cachedName = parts[0],
            sceneType = parts[3] == "Intermission" ? SceneType.Intermission : SceneType.Stage,
            isFinalStage = parts[3] == "final"
        };
        GameObject director = new GameObject("Director");
        DirectorCore.instance = director.AddComponent<DirectorCore>();
        DirectorCore.instance.room = room;

        Xoroshiro128Plus rng = new Xoroshiro128Plus(Run.instance.seed);
        for (int placed = 0; placed < natural;)
        {
            if (DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(turretCard, null, rng)))
            {
                placed++;
            }
        }

        // Raises the post-populate event, so its handlers run with the natural turrets already in
        // the scene.
        director.AddComponent<SceneDirector>().PostPopulateScene();
        int[] prices = UnityEngine.Object.FindObjectsOfType<PurchaseInteraction>().Select(p => p.cost).ToArray();
        Run.instance.stageClearCount++;
        // Raised after prices are read: stage one runs at 1 and stage two at 1.5, where a scaled
        // 25 is (int)37.5 = 37.
        Run.instance.difficultyCoefficient += 0.5f;
        return $"{parts[0]}: {prices.Length} turrets, prices {string.Join(", ", prices)}";
    }
}
