// Stand-in for the tween library's rotation plugin (Holoville.HOTween.Plugins.PlugQuaternion): a turn given in euler angles.
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    public class PlugQuaternion
    {
        internal readonly Vector3 angles;
        internal readonly EaseType easeType;
        internal readonly bool isRelative;
        internal bool beyond360;

        public PlugQuaternion(Vector3 endAngles, EaseType ease, bool relative)
        {
            angles = endAngles;
            easeType = ease;
            isRelative = relative;
        }

        /// <summary>
        /// Turns through the angles as given, instead of the shortest way to the end rotation.
        /// </summary>
        public PlugQuaternion Beyond360()
        {
            beyond360 = true;
            return this;
        }
    }
}
