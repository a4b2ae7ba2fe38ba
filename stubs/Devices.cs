// Stand-ins for outside pieces that are devices or rigs here: FinalIK's look-at solver (RootMotion.FinalIK),
// a plain holder of its target, and `wrmhl`, the serial reader of the CPR training manikin. The manikin is a
// device: the reader hands over, one at a time, the readings the host gives it (live or a recorded stream).
using System.Collections.Concurrent;

namespace RootMotion.FinalIK
{
    public class IKSolverLookAt
    {
        public UnityEngine.Transform target;
    }

    public class LookAtIK : UnityEngine.MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }
}

public class wrmhl
{
    private static readonly ConcurrentQueue<string> Readings = new ConcurrentQueue<string>();

    /// <summary>Host: the manikin sends a reading (one line, depth in millimetres).</summary>
    public static void Send(string reading) { Readings.Enqueue(reading); }

    public static void Clear() { Readings.Clear(); }

    /// <summary>The next reading the device sent, or null when none is waiting.</summary>
    public string ReadQueue() { return Readings.TryDequeue(out var reading) ? reading : null; }
}
