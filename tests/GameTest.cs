/*
 * Shared base for the xunit fixtures. The constructor parks the mouse off-screen at (-1, -1)
 * before the first frame and then caches the player and hand singletons. The helpers advance the
 * engine host in fixed 1/30 s frames, aim or click at world points, and check which clips were
 * played. Parallel runs are disabled because every test works on the one global world.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset world with the example's two scenes loaded and their Start run.
/// </summary>
public abstract class GameTest {
    protected const float Frame = 1f / 30f;
    protected readonly Interacter player;
    protected readonly Hand hand;

    protected GameTest() {
        GameScenes.Play();
        EngineHost.SetMousePosition(new Vector2(-1, -1));
        EngineHost.Step(Frame);
        player = Interacter.instance;
        hand = Hand.instance;
    }

    protected static void Run(float seconds) {
        // Time accumulates in floats, so Run(1) steps about 30 frames, and float error can add one
        // more step.
        for (float t = 0; t < seconds; t += Frame) {
            EngineHost.Step(Frame);
        }
    }

    protected static void Aim(Vector3 point) {
        EngineHost.SetMousePosition(GameScenes.MouseOn(point));
    }

    protected static void Click(Vector3 point) {
        Aim(point);
        EngineHost.PressMouseButton(0);
        EngineHost.Step(Frame);
    }

    protected static T Find<T>(string name) where T : Component {
        return GameScenes.Find(name).GetComponent<T>();
    }

    protected static bool Played(AudioSource source, string clip) {
        return EngineHost.Played(source).Exists(c => c.name == clip);
    }

    protected bool PlayerPlayed(string clip) {
        return Played(player.GetComponent<AudioSource>(), clip);
    }

    protected static Item Make(string id) {
        return ItemDatabase.MakeItem(id);
    }
}
