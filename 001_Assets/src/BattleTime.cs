/*
 * Static wrappers that route battle timing through UnityEngine.Time. GuardFrameTime returns real
 * time since startup, which Time.timeScale does not affect.
 */
using UnityEngine;

public static class BattleTime {
  // time getter

  public static float time { get { return Time.time;  } }
  public static float deltaTime { get { return Time.deltaTime; } }
  public static float unscaledTime { get { return Time.unscaledTime;  } }
  public static float unscaledDeltaTime { get { return Time.unscaledDeltaTime;  } }

  public static float realtimeSinceStartup { get { return Time.realtimeSinceStartup;  } }

  public static float GuardFrameTime { get { return Time.realtimeSinceStartup;  } }
}
