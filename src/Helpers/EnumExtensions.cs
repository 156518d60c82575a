/*
 * Conversion helpers for enums. They parse strings and check names for any enum type, and map
 * between Direction, Orientation and Vector2 for movement and swipe handling.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public static class EnumExtensions
    {
        public static T ToEnum<T>(this string value)
        {
            // Parsing is case-sensitive. Enum.Parse also accepts numeric strings and throws
            // ArgumentException for names it does not know.
            return (T)Enum.Parse(typeof(T), value, false);
        }

        public static bool CheckEnum<T>(this string txt, params T[] values)
        {
            // Parses first, so a name that is not in T throws instead of returning false. Call
            // IsEnum to test beforehand.
            return values.Contains(ToEnum<T>(txt));
        }

        public static bool IsEnum<T>(this string txt)
        {
            // Exact, case-sensitive name match with no parsing, so a numeric string such as "1"
            // returns false.
            return Enum.GetNames(typeof(T)).ToList().Contains(txt);
        }
        /// <summary>
        /// Left and right count as horizontal and up and down as vertical. Direction.none and any
        /// other value map to Orientation.none.
        /// </summary>
        public static Orientation ToOrientation(this Direction direction)
        {
            switch (direction)
            {
                case Direction.left:
                case Direction.right:
                    return Orientation.horizontal;
                case Direction.up:
                case Direction.down:
                    return Orientation.vertical;
                default:
                    return Orientation.none;
            }
        }
        public static Vector2 ToVector2(this Direction direction)
        {
            switch (direction)
            { 
                case Direction.right:
                    return Vector2.right;
                case Direction.left:
                    return Vector2.left;
                case Direction.down:
                    return Vector2.down;
                case Direction.up:
                    return Vector2.up;
                default:
                    return Vector2.zero;
            }
        }
        /// <summary>
        /// Any orientation other than horizontal, none and both included, is treated as vertical. A
        /// delta of exactly zero gives Direction.none.
        /// </summary>
        public static Direction DirectionFromDelta(this Orientation orientation, float delta)
        {
            if (delta > 0f) //swipe up/right
            {
                switch (orientation)
                {
                    case Orientation.horizontal:
                        return Direction.right;
                    default: //vertical
                        return Direction.up;
                }
            }
            else if (delta < 0f) //swipe down/left
            {
                switch (orientation)
                {
                    case Orientation.horizontal:
                        return Direction.left;
                    default:
                        return Direction.down;
                }                
            }
            return Direction.none;
        }
        /// <summary>
        /// Swaps opposite directions. Direction.none and any other value map to none.
        /// </summary>
        public static Direction Invert(this Direction direction)
        {
            switch (direction)
            {
                case Direction.right:
                    return Direction.left;
                case Direction.left:
                    return Direction.right;
                case Direction.down:
                    return Direction.up;
                case Direction.up:
                    return Direction.down;
                default:
                    return Direction.none;
            }
        }
    }
}
