/*
 * Holds a 3D view as plain public fields: a position, an offset, pitch and yaw, a field of view
 * and a scale factor. Interpolate blends two cameras, ToMatrix turns position, offset and the two
 * rotations into a model matrix, and equality compares every field exactly while Near allows a
 * rounding tolerance. As a struct it is copied on assignment, so setting a field changes only that
 * copy.
 */
using System;
using System.Diagnostics;

namespace Fusion {

[Serializable, DebuggerDisplay("Position: {Position} Offset: {Offset} Pitch: {Pitch} Yaw: {Yaw} Field of view: {FieldOfView} Scale factor:{ScaleFactor} IsPerspective: {IsPerspective}")]
public struct Camera : IEquatable<Camera>, INear<Camera> {

    public Float3 Position;
    public Float3 Offset;
    public Angle  Pitch;
    public Angle  Yaw;
    public Angle  FieldOfView;
    public float  ScaleFactor;

    public Camera(Float3 position, Float3 offset, Angle pitch, Angle yaw, Angle fieldOfView, float scaleFactor) {
        Position    = position;
        Offset      = offset;
        Pitch       = pitch;
        Yaw         = yaw;
        FieldOfView = fieldOfView;
        ScaleFactor = scaleFactor;
    }

    /// <summary>
    /// Both must be positive; 0 converts as 0 degrees, so a zero or negative field of view or scale
    /// factor means not perspective.
    /// </summary>
    public bool IsPerspective { get { return FieldOfView > 0 && ScaleFactor > 0; } }


    public static bool operator == (Camera a, Camera b) {
        // Exact field-by-field comparison, the same as Equals(Camera); != below is its expanded
        // negation, so a new field must be added to both.
        return a.Position     == b.Position &&
               a.Offset       == b.Offset   &&
               a.Pitch        == b.Pitch    &&
               a.Yaw          == b.Yaw      &&
               a.FieldOfView  == b.FieldOfView &&
               a.ScaleFactor  == b.ScaleFactor;
    }

    public static bool operator != (Camera a, Camera b) {
        return a.Position     != b.Position ||
               a.Offset       != b.Offset   ||
               a.Pitch        != b.Pitch    ||
               a.Yaw          != b.Yaw      ||
               a.FieldOfView  != b.FieldOfView ||
               a.ScaleFactor  != b.ScaleFactor;
    }

    /// <summary>
    /// Linear blend with t as the weight of b: t 0 gives a, t 1 gives b, and t is not clamped, so
    /// values outside 0 to 1 extrapolate.
    /// </summary>
    public static Camera Interpolate(Camera a, Camera b, float t) {
        float invT                = (1-t);
        Angle interpolatedFoV     = a.FieldOfView;

        // When either field of view is zero it is not blended but switches at the midpoint: with a
        // at 0 and b at 60 degrees, t 0.4 keeps 0 and t 0.5 takes 60.
        if (a.FieldOfView == 0 || b.FieldOfView == 0) {
            interpolatedFoV       = t<.5 ? a.FieldOfView : b.FieldOfView;
        } else {
            // Both nonzero: a weighted sum, e.g. 40 and 60 degrees at t 0.25 give 40*0.75 +
            // 60*0.25 = 45 degrees.
            interpolatedFoV       = a.FieldOfView * invT  + b.FieldOfView * t;
        }

        // Pitch and Yaw blend as plain radian values without wrapping, so yaws of 350 and 10
        // degrees at t 0.5 give 180.
        return new Camera {
            Position              = a.Position    * invT  + b.Position    * t,
            Offset                = a.Offset      * invT  + b.Offset      * t,
            Pitch                 = a.Pitch       * invT  + b.Pitch       * t,
            Yaw                   = a.Yaw         * invT  + b.Yaw         * t,
            FieldOfView           = interpolatedFoV,    
            ScaleFactor           = a.ScaleFactor * invT  + b.ScaleFactor * t
        };
    }


    // IEquatable<Camera> members

    public override bool Equals(object other) {
        if (!(other is Camera)) {
            return false;
        }
        return Equals((Camera)other);
    }

    public bool Equals(Camera other) {
        return Position     == other.Position &&
               Offset       == other.Offset   &&
               Pitch        == other.Pitch    &&
               Yaw          == other.Yaw      &&
               FieldOfView  == other.FieldOfView &&
               ScaleFactor  == other.ScaleFactor;
    }

    public override int GetHashCode() {
        // Combines the hashes of all six fields Equals compares, so equal cameras hash alike.
        return HashCode.GetHashCode(Position.GetHashCode(),
               Offset.GetHashCode(),
               Pitch.GetHashCode(),
               Yaw.GetHashCode(),
               FieldOfView.GetHashCode(),
               ScaleFactor.GetHashCode());
    }

    public Float4x4 ToMatrix() {
        // Applied in this order: translate by Position, rotate by Yaw about Y, by Pitch about X,
        // then translate by Offset. Matrix products don't commute, so reordering changes the
        // result. Field of view and scale factor take no part.
        return Matrix.Translate(Position) *
               Matrix.RotateY(Yaw)        *
               Matrix.RotateX(Pitch)      *
               Matrix.Translate(Offset);
    }

    // Custom equality members

    public bool Near(Camera other, int allowedErrorInUnitsInLastPlace = 10) {
        // True only if every one of the six fields is within the tolerance.
        return Position.Near(other.Position, allowedErrorInUnitsInLastPlace) &&
               Offset.Near(other.Offset, allowedErrorInUnitsInLastPlace) &&
               Pitch.Near(other.Pitch, allowedErrorInUnitsInLastPlace) &&
               Yaw.Near(other.Yaw, allowedErrorInUnitsInLastPlace) &&
               FieldOfView.Near(other.FieldOfView, allowedErrorInUnitsInLastPlace) &&
               ScaleFactor.Near(other.ScaleFactor, allowedErrorInUnitsInLastPlace);
    }

}

}
