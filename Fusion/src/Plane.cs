/*
 * A plane as a unit normal and its distance from the origin along the normal: the points p with
 * Vector.Dot(Normal, p) - Distance below zero lie behind it. A clip plane keeps the points in front
 * of it and on it, so the default plane (all zero) clips nothing.
 */
using System;

namespace Fusion {

[Serializable]
public struct Plane {
    public Float3 Normal;
    public float  Distance;
}

}
