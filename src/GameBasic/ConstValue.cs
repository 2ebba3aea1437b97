/*
 * Shared constants: frame intervals in seconds named by frame rate, plus delegates that return
 * fixed bools, vectors or the identity rotation for APIs that take a Func.
 */
using System;
using UnityEngine;

namespace GameBasic
{
    public class ConstValue
    {

        public const float TIME_FPS_1 = 1.0f;
        public const float TIME_FPS_2 = 0.5f;
        public const float TIME_FPS_5 = 0.2f;
        public const float TIME_FPS_10 = 0.1f;
        public const float TIME_FPS_16 = 0.0625f;
        /// <summary>
        /// 1/24 and 1/30 are rounded here, to 0.042 and 0.033, while the values above are exact.
        /// </summary>
        public const float TIME_FPS_24 = 0.042f;
        public const float TIME_FPS_30 = 0.033f;

        public static System.Func<bool> TRUE = BoolFunc.TRUE;
        public static System.Func<bool> FALSE = BoolFunc.FALSE;
                
        public static System.Func<Vector2> ZERO2 = Zero2;
        public static System.Func<Vector3> ZERO = Zero3;
        public static Func<Vector2> ONE2 = () => Vector2.one;
        public static Func<Vector3> ONE = () => Vector3.one;
        public static Func<Quaternion> IDENTITY = () => Quaternion.identity;

        public static float Zero() => 0f;
        public static Vector2 Zero2() => Vector2.zero;
        public static Vector3 Zero3() => Vector3.zero;
    }
}
