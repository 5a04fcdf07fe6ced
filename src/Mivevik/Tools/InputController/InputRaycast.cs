/*
 * Holds one input raycast's result for 3D or 2D physics and checks whether a given collider was
 * hit.
 */
using UnityEngine;

namespace Mivevik.Tools.InputController
{
    public class InputRaycast
    {
        public float distance;
        public RaycastHit rayHit3D;
        public RaycastHit2D rayHit2D;
        public Vector2 hitPoint;

        public InputRaycast()
        {

        }

        public bool HasCollider(Collider inCol)
        {
            // Before a hit is stored, the collider is null, so passing null returns true.
            return rayHit3D.collider == inCol;
        }

        public bool HasCollider(Collider2D inCol)
        {
            return rayHit2D.collider == inCol;
        }
    }
}
