/*
 * Contract for an object that exposes its `GameObject` and a world position where a sparkle effect
 * is placed.
 */
using Core;
using Core.Utility;

using UnityEngine;


public interface ISparkleObject
{
    GameObject GameObject { get; }
    Vector3 SparklePosition { get; }
}
