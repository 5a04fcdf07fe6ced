/*
 * Exposes the world position of an assigned hotspot transform as the cursor position.
 */
using UnityEngine;

namespace Mivevik.Tools.InputController
{
    public class InputControllerVirtualCursor : MonoBehaviour
    {
        public Transform HotspotPosition;


        public Vector3 Position
        {
            get { return HotspotPosition.position; }
        }
    }
}
