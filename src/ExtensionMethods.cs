/*
 * Compares vectors and rotations within a rounding tolerance, tests whether two rectangles
 * overlap, and lists subclasses of a type by reflection. Intersect normalizes its own copies of
 * both rects with FlipNegative before comparing edges.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

    public static class ExtensionMethods
    {
        public static bool Approximately(this Vector3 inVect, Vector3 compareTo)
        {
            // Round our vectors to the nearest 1/10000 to ensure approximations on matches
            float divisor = 10000f;
            // Rounding to four decimals lets 0.12341 and 0.12344 both become 0.1234 and match, yet
            // 0.12344 and 0.12346 become 0.1234 and 0.1235 and fail.
            inVect = new Vector3(Mathf.Round(inVect.x * divisor)/divisor,
                                 Mathf.Round(inVect.y * divisor)/divisor,
                                 Mathf.Round(inVect.z * divisor)/divisor);

            compareTo = new Vector3(Mathf.Round(compareTo.x * divisor)/divisor,
                Mathf.Round(compareTo.y * divisor)/divisor,
                Mathf.Round(compareTo.z * divisor)/divisor);

            if (!Mathf.Approximately(inVect.x, compareTo.x))
                return false;

            if (!Mathf.Approximately(inVect.y, compareTo.y))
                return false;

            if (!Mathf.Approximately(inVect.z, compareTo.z))
                return false;
            
            return true;
        }

        public static bool Approximately(this Quaternion inQuat, Quaternion compareTo)
        { 
            // Compares Euler angles in degrees, so the tolerance applies per angle.
            return inQuat.eulerAngles.Approximately(compareTo.eulerAngles);
        }
        
        public static bool Intersect(Rect a, Rect b)
        {
            FlipNegative(ref a);
            FlipNegative(ref b);
            
            // Strict comparisons mean rects that only share an edge, one ending at x 5 and one
            // starting at 5, do not intersect.
            bool c1 = a.xMin < b.xMax;
            bool c2 = a.xMax > b.xMin;
            bool c3 = a.yMin < b.yMax;
            bool c4 = a.yMax > b.yMin;
            return c1 && c2 && c3 && c4;
        }
        
        public static void FlipNegative(ref Rect r)
        {
            // Example: x 10, width -4 becomes width 4, x 6, covering the same span 6 to 10.
            if (r.width < 0) r.x -= (r.width *= -1);
            if (r.height < 0) r.y -= (r.height *= -1);
        }
        
        /// <summary>
        ///  Get a list of types that derive from one type
        /// </summary>
        /// <param name="baseType">Type which classes inherit from</param>
        /// <returns>List of types that inherit from this type</returns>
        public static IEnumerable<Type> FindDerivedTypes(Type baseType) {
            // Searches only the base type's own assembly, and the query runs lazily when
            // enumerated.
            return baseType.Assembly.GetTypes().Where(t => t != baseType &&
                                                           baseType.IsAssignableFrom(t));
        } 
    }
