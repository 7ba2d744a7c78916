using UnityEngine;

/// <summary>
/// The host's part: a GameObject carrying CRGameInit, as the first scene holds it, then the engine's
/// frame loop until the game quits, or for the number of frames given as the first argument.
/// </summary>
public static class Program
{
    public static void Main(string[] _args)
    {
        new GameObject("GameInit").AddComponent<CRGameInit>();
        EngineLoop.RunUntil(() => EngineLoop.QuitRequested, _args.Length > 0 ? int.Parse(_args[0]) : int.MaxValue);
    }
}
