using System;
using static Fusion.Extensions;

namespace Fusion.Models
{
    /// <summary>
    /// A material describes how a <see cref="Geometry"/> behaves
    /// when rendered in a <see cref="Fusion.UI.ModelView"/>
    /// </summary>
    public sealed class Material : IEquatable<Material>
    {
        public Material(RGBA color, bool doubleSided, bool enableLighting)
        {
            Color = color;
            DoubleSided = doubleSided;
            EnableLighting = enableLighting;
        }

        /// <summary>
        /// Gets the color of the material.
        /// </summary>
        /// <value>The color.</value>
        public RGBA Color { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the material is double sided.
        /// If it is double sided the back side is recognized and will
        /// be lit correctly even if the normal has been flipped the wrong
        /// way. In certain files several geometries have incorrect
        /// normals on the backsize which would also be illuminated in
        /// lighting. By setting the DoubleSided flag the illumination
        /// will face the right way even with wrong normals.
        /// </summary>
        /// <value><c>true</c> if double sided; otherwise, <c>false</c>.</value>
        public bool DoubleSided { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to enable lighting for the
        /// material. Material with lighting disabled must by definition be
        /// a color-only material (although a texture may provide the color).
        ///
        /// This flag is unlikely to be needed for general models, but may be
        /// needed for instance to disable lighting on slices when bisected
        /// by the clipping plane.
        /// </summary>
        /// <value><c>true</c> if lighting is enabled; otherwise, <c>false</c>.</value>
        public bool EnableLighting { get; private set; }

        public override int GetHashCode()
        {
            return
                Color.GetHashCode();
        }

        public override bool Equals(object other)
        {
            if (false == (other is Material))
            {
                return false;
            }
            return Equals((Material)other);
        }

        public bool Equals(Material other)
        {
            if (null == other)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            return
                Color == other.Color &&
                DoubleSided == other.DoubleSided &&
                EnableLighting == other.EnableLighting;
        }

        [Obsolete("This is part of the internal model API. Do not use!")]
        internal static void Index(Model model)
        {
        }
    }
}
