/*
 * A triangle as its three corners V1, V2 and V3. Its normal is the unit vector perpendicular to it
 * on the side from which the corners run counter-clockwise.
 */
using System;

namespace Fusion {

[Serializable]
public struct Triangle {
    public Float3 V1;
    public Float3 V2;
    public Float3 V3;

    public Float3 Normal { get { return Vector.Normalize(Vector.Cross(V2 - V1, V3 - V1)); } }
}

}
