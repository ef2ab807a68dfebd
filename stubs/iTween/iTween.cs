// Stand-in for iTween (Pixelplacement), global namespace, with the Transform overloads that
// MouseCamera.cs calls (the stock library takes a GameObject there).
// Does: Hash builds a Hashtable from name/value pairs. MoveUpdate steps the transform's world position
// toward "position" (Vector3 or Transform); LookUpdate turns it toward facing "looktarget" (Transform or
// Vector3). Each step covers Time.deltaTime / "time" of the remaining gap (clamped to 1), so a "time"
// of 0 or less snaps; a missing "time" counts as 1 second.
// Doesn't: tweens, easing, "islocal"/"axis"/other keys, callbacks, or any other iTween member.
using System.Collections;
using UnityEngine;

public static class iTween
{
	public static Hashtable Hash(params object[] args)
	{
		if (args == null) return new Hashtable();
		if (args.Length % 2 != 0) throw new System.ArgumentException("iTween.Hash needs name/value pairs.");
		var table = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveUpdate(Transform target, Hashtable args)
	{
		Vector3 goal;
		if (target == null || args == null || !TryPoint(args["position"], out goal)) return;
		float step = Step(args);
		target.position = step >= 1f ? goal : Vector3.Lerp(target.position, goal, step);
	}

	public static void LookUpdate(Transform target, Hashtable args)
	{
		Vector3 point;
		if (target == null || args == null || !TryPoint(args["looktarget"], out point)) return;
		Vector3 dir = point - target.position;
		if (dir.sqrMagnitude < 1e-12f) return;
		Quaternion goal = Quaternion.LookRotation(dir);
		float step = Step(args);
		target.rotation = step >= 1f ? goal : Quaternion.Lerp(target.rotation, goal, step);
	}

	// Fraction of the remaining gap to close this frame.
	static float Step(Hashtable args)
	{
		object t = args["time"];
		float time = t == null ? 1f : System.Convert.ToSingle(t);
		if (time <= 0f) return 1f;
		return Mathf.Clamp(Time.deltaTime / time, 0f, 1f);
	}

	static bool TryPoint(object value, out Vector3 point)
	{
		point = Vector3.zero;
		if (value is Vector3) { point = (Vector3)value; return true; }
		Transform tf = value as Transform;
		if (tf != null) { point = tf.position; return true; }
		return false;
	}
}
