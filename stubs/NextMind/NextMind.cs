// Stand-in for the NextMind headset's SDK, not its code: plain behaviours that the scripts name.
// The headset's focus event is delivered by the start (example/) as a typed command.
namespace NextMind.NeuroTags
{
    public class NeuroTag : UnityEngine.MonoBehaviour { }
}

namespace NextMind.Calibration
{
    public class CalibrationManager : UnityEngine.MonoBehaviour { }
}
