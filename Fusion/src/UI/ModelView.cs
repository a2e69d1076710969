/*
 * Renders a Model on the GPU and lets the user orbit, pan, zoom and pick entities, with its inputs
 * exposed as WPF dependency properties. Model geometries are grouped by a Material chosen from
 * each entity's state. GetMaterialGroups packs those groups into GPU buffers lazily, and Draw
 * renders them in an opaque pass followed by a blended pass. Camera state lives in the current and
 * previous fields: each gesture's start handler optionally re-pivots on the picked point and then
 * snapshots previous, and each move handler derives current from previous and the delta before
 * pushing it to the Camera property. Changes to Model or EntityStates clear the prepared flag, so
 * the next draw rebuilds the buffers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Fusion.Graphics;
using Fusion.Graphics.GPU;
using Fusion.Models;
using Geometry = Fusion.Graphics.GPU.Geometry;
using ModelGeometry = Fusion.Models.Geometry;

namespace Fusion.UI
{
    /// <summary>
    /// Reads the private DebuggerDisplay property below, which shows the buffer, face and size
    /// totals of the last buffer build.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ModelView ({DebuggerDisplay,nq})")]
    public class ModelView: View, IModelView
    {
        /// <summary>
        /// GetMaterial returns these shared instances for entity states, so every geometry in one
        /// state lands in the same material group. Whether a material goes into the opaque pass or
        /// the blended pass depends only on its alpha being 255.
        /// </summary>
        private static readonly Material DefaultMaterial   = new Material(RGBA.WhiteSmoke, true, true);
        private static readonly Material SelectedMaterial  = new Material(RGBA.Aqua, true, false);
        private static readonly Material GrayedMaterial    = new Material(new RGBA(200, 255), true, false);
        private static readonly Material GhostedMaterial   = new Material(new RGBA(150, 128), false, true);

        /// <summary>
        /// Binds two-way by default, so camera moves made by gestures through UpdateCamera flow
        /// back to a bound source. A value set from outside replaces the working camera in
        /// OnCameraChanged.
        /// </summary>
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register(
			"Camera", typeof(Camera), typeof(ModelView), new FrameworkPropertyMetadata(default(Camera), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (s, e) => (s as ModelView).OnCameraChanged()));

        /// <summary>
        /// Setting a new model re-aims the camera at it, clears entity states and marks the buffers
        /// for rebuild.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
			"Model", typeof(Model), typeof(ModelView), new PropertyMetadata(null, (s, e) => (s as ModelView).OnModelChanged((Model)e.NewValue)));

        /// <summary>
        /// Both the old and the new value are passed on, so the change-event subscription moves
        /// from one collection to the other.
        /// </summary>
        public static readonly DependencyProperty EntityStatesProperty = DependencyProperty.Register(
            "EntityStates", typeof(EntityStates), typeof(ModelView), new PropertyMetadata(null, (s, e) => (s as ModelView).OnEntityStatesChanged((EntityStates)e.OldValue, (EntityStates)e.NewValue)));
		
        /// <summary>
        /// When true, selection reports picked entities and gesture starts re-pivot the camera on
        /// the geometry under the pointer. It also switches rotation to a fixed rate.
        /// </summary>
        public static readonly DependencyProperty IsPickingEnabledProperty = DependencyProperty.Register(
            "IsPickingEnabled", typeof(bool), typeof(ModelView), new PropertyMetadata(false));

        /// <summary>
        /// Optional filter used during picking: returning false for an entity skips its geometry,
        /// and null accepts all.
        /// </summary>
        public static readonly DependencyProperty EntityPickingCallbackProperty = DependencyProperty.Register(
            "EntityPickingCallback", typeof(EntityPickingCallbackDelegate), typeof(ModelView), new PropertyMetadata(null));

        /// <summary>
        /// Receives the entity from PickEntity on select; the entity is null when nothing passes
        /// the filter and the hit test.
        /// </summary>
        public static readonly DependencyProperty EntityPickedCallbackProperty = DependencyProperty.Register(
            "EntityPickedCallback", typeof(EntityPickedCallbackDelegate), typeof(ModelView), new PropertyMetadata(null));

        /// <summary>
        /// Each of the three planes is copied into clipPlanes at the start of Draw. The shader
        /// discards fragments whose world position lies on the negative side of any plane, and the
        /// same array is passed to the ray tests used for picking.
        /// </summary>
        public static readonly DependencyProperty ClipPlane0Property = DependencyProperty.Register(
			"ClipPlane0", typeof(Plane), typeof(ModelView), new PropertyMetadata(new Plane(), (s, e) => (s as ModelView).RequestRedraw()));

		public static readonly DependencyProperty ClipPlane1Property = DependencyProperty.Register(
			"ClipPlane1", typeof(Plane), typeof(ModelView), new PropertyMetadata(new Plane(), (s, e) => (s as ModelView).RequestRedraw()));

        public static readonly DependencyProperty ClipPlane2Property = DependencyProperty.Register(
            "ClipPlane2", typeof(Plane), typeof(ModelView), new PropertyMetadata(new Plane(), (s, e) => (s as ModelView).RequestRedraw()));

        /// <summary>
        /// Pairs a material with the GPU buffers uploaded for it. The elements are the array built
        /// in GetMaterialGroups, so enumerating a group twice does not upload again.
        /// </summary>
        private sealed class Grouping<TKey, TElement> : IGrouping<TKey, TElement>
        {
            private IEnumerable<TElement> elements;

            public Grouping(TKey key, IEnumerable<TElement> elements)
            {
                this.elements = elements;
                this.Key = key;
            }

	        public TKey Key { get; private set; }

            public IEnumerator<TElement> GetEnumerator() { return this.elements.GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return this.elements.GetEnumerator(); }
        }

        public Camera Camera
        {
            get { return (Camera)this.GetValue(CameraProperty); }
            set { this.SetValue(CameraProperty, value); }
        }

        public Model Model
        {
            get { return (Model)this.GetValue(ModelProperty); }
            set { this.SetValue(ModelProperty, value); }
        }

        public EntityStates EntityStates
        {
            get { return (EntityStates)this.GetValue(EntityStatesProperty); }
            set { this.SetValue(EntityStatesProperty, value); }
        }

        public bool IsPickingEnabled
        {
            get { return (bool)this.GetValue(IsPickingEnabledProperty); }
            set { this.SetValue(IsPickingEnabledProperty, value); }
        }

        public EntityPickingCallbackDelegate EntityPickingCallback
        {
            get { return (EntityPickingCallbackDelegate)this.GetValue(EntityPickingCallbackProperty); }
            set { this.SetValue(EntityPickingCallbackProperty, value); }
        }

        public EntityPickedCallbackDelegate EntityPickedCallback
        {
            get { return (EntityPickedCallbackDelegate)this.GetValue(EntityPickedCallbackProperty); }
            set { this.SetValue(EntityPickedCallbackProperty, value); }
        }

        public Plane ClipPlane0
        {
            get { return (Plane)this.GetValue(ClipPlane0Property); }
            set { this.SetValue(ClipPlane0Property, value); }
        }

        public Plane ClipPlane1
        {
            get { return (Plane)this.GetValue(ClipPlane1Property); }
            set { this.SetValue(ClipPlane1Property, value); }
        }

        public Plane ClipPlane2
        {
            get { return (Plane)this.GetValue(ClipPlane2Property); }
            set { this.SetValue(ClipPlane2Property, value); }
        }

		/// <summary>
		/// Cache of uploaded buffers per material. It is valid only while prepared is true;
		/// otherwise GetMaterialGroups disposes and refills it.
		/// </summary>
		private readonly List<Grouping<Material, Geometry>> materialGroups = new List<Grouping<Material, Geometry>>();

        public ModelView()
        {
        }

        /// <summary>
        /// Shader for model buffers. The vertex stage receives world-to-camera in the Camera
        /// uniform and computes the normal, the eye direction and three fixed light directions in
        /// camera space. It also computes signed distances to the three clip planes as dot(world
        /// position, plane normal) minus w. The fragment stage discards the fragment when the
        /// smallest distance is negative. Otherwise it outputs either the flat Color, or 0.4 ×
        /// Color ambient plus three diffuse-and-specular terms weighted 0.9, 0.4 and 0.2. For a
        /// surface facing the first light head-on with no specular, that gives Color × 1.3 before
        /// the other lights are added.
        /// </summary>
        private readonly Program program = new Program(
            "vec4 position",
            "vec3 normal") 
        {
            Uniform = 
            {
                "mat4   Object",
                "mat4   Camera",
                "mat4   Projection",
                "vec4   Color",
                "bool   Lighting",
                "vec4   ClipPlane[3]",
            },
            Varying = 
            {
                "vec3   v_normal",
                "vec3   v_eyeDir",
                "vec3   v_lightDir1",
                "vec3   v_lightDir2",
                "vec3   v_lightDir3",
                "vec3   v_clipDist",
            },
            VertexShader =
            @"
                const vec3 LightDir1 = normalize(vec3(1.0));
                const vec3 LightDir2 = normalize(vec3(0.0, 1.0, -1.0));
                const vec3 LightDir3 = normalize(vec3(1.0, 1.0, 0.0));

                void main()
                {
                    v_normal = mat3(Camera) * mat3(Object) * normal;
                    v_eyeDir = -(Camera * Object * position).xyz;
                    v_lightDir1 = mat3(Camera) * LightDir1;
                    v_lightDir2 = mat3(Camera) * LightDir2;
                    v_lightDir3 = mat3(Camera) * LightDir3;
                    
                    vec4 worldPos = Object * position;
                    v_clipDist.x = dot(worldPos.xyz, ClipPlane[0].xyz) - ClipPlane[0].w;
                    v_clipDist.y = dot(worldPos.xyz, ClipPlane[1].xyz) - ClipPlane[1].w;
                    v_clipDist.z = dot(worldPos.xyz, ClipPlane[2].xyz) - ClipPlane[2].w;

                    gl_Position = Projection * Camera * Object * position;
                }",
			FragmentShader =
            @"
                const float Ambient     = 0.4;
                const vec4  Specular    = vec4(0.2, 0.2, 0.2, 0.0);
                const float Shininess   = 2.0;

                vec4 light(vec3 lightDir, float scale)
                {
                    vec3 n = normalize(v_normal);
                    vec3 l = normalize(lightDir);
                    float cosTheta = clamp(dot(n, l), 0.0, 1.0);

                    vec3 e = normalize(v_eyeDir);
                    vec3 r = reflect(-l, n);
                    float cosAlpha = clamp(dot(e, r), 0.0, 1.0);

                    return ((Color * cosTheta) + (Specular * pow(cosAlpha, Shininess))) * scale;
                }

                void main()
                {
                    float dist = min(v_clipDist.x, min(v_clipDist.y, v_clipDist.z));

                    if (dist < 0.0)
                    {
                        discard;
                    }
                    else if (Lighting)
                    {
                        gl_FragColor = (Ambient * Color) + 
                                       light(v_lightDir1, 0.9) +
                                       light(v_lightDir2, 0.4) +
                                       light(v_lightDir3, 0.2);
                    }
                    else
                    {
                        gl_FragColor = Color;
                    }
                }"
        };

        /// <summary>
        /// Unlit textured shader for the origin marker: the color comes straight from the texture
        /// at the interpolated coordinate, and no clip planes are applied.
        /// </summary>
        private readonly Program markerProgram = new Program(
            "vec4 position",
            "vec2 texCoord")
        {
            Uniform = {  
                "mat4       Object",
                "mat4       Camera",
                "mat4       Projection",
                "sampler2D  Texture"
            },
            Varying = {
                "vec2   v_texCoord"
            },
            VertexShader = 
            @"
                void main()
                {
                    v_texCoord = texCoord;
                    gl_Position = Projection * Camera * Object * position;
                }",
            FragmentShader = 
            @"
                void main()
                {
                    gl_FragColor = texture2D(Texture, v_texCoord);
                }"
        };

        /// <summary>
        /// The marker quad and its texture are both set in Initialize; Draw checks only that the
        /// geometry exists before drawing the marker.
        /// </summary>
        private Geometry marker;
        private Texture markerTexture;

        /// <summary>
        /// Camera-to-world matrix of the last draw. Column1 to Column3 serve as the right, up and
        /// forward axes and Column4 as the eye position; Draw sends the inverse of this matrix to
        /// the shaders.
        /// </summary>
        private Float4x4 cameraMatrix = new Float4x4(1);

        /// <summary>
        /// Projection of the last draw, inverted by GetRayFromCameraToViewPoint to turn view points
        /// into rays.
        /// </summary>
        private Float4x4 projectionMatrix = new Float4x4(1);

        /// <summary>
        /// Filled from the ClipPlane properties in Draw, so picking uses the planes of the most
        /// recent frame.
        /// </summary>
        private Plane[] clipPlanes = new Plane[3];

        /// <summary>
        /// False whenever the model or any entity state has changed since the last buffer build.
        /// </summary>
        private bool prepared;

        /// <summary>
        /// The statistics below walk materialGroups as left by the last build; BufferCount counts
        /// uploaded buffers across all groups.
        /// </summary>
        public int BufferCount
        {
            get { return this.materialGroups.Sum(i => i.Count()); }
        }

        public int BufferGroupCount
        {
            get { return this.materialGroups.Count; }
        }

        public long VertexCount
        {
            get { return this.materialGroups.Sum(i => i.Sum(b => b.VertexCount)); }
        }

        public long IndexCount
        {
            get { return this.materialGroups.Sum(i => i.Sum(b => b.IndexCount)); }
        }

        /// <summary>
        /// Buffers are triangle lists, so each face uses three indices: 300 indices give 100 faces.
        /// </summary>
        public long FaceCount
        {
            get { return this.IndexCount / 3; }
        }

        public long Size
        {
            get { return this.materialGroups.Sum(i => i.Sum(b => b.Size)); }
        }

        /// <summary>
        /// Camera snapshot taken at the start of a pan, rotate or zoom. The move handlers compute
        /// current from this snapshot plus the delta, so they treat each delta as relative to it.
        /// </summary>
        private Camera previous;

        /// <summary>
        /// Working camera that gestures edit and Draw renders. It mirrors the Camera property
        /// through UpdateCamera and OnCameraChanged.
        /// </summary>
        private Camera current;

        private string DebuggerDisplay
        {
            get { return "Buffers: {0} Faces: {1} Size: {2}".FormatInvariant(this.BufferCount, this.FaceCount, this.Size); }
        }

        /// <summary>
        /// Reports only when picking is on and a handler exists; otherwise no pick runs.
        /// </summary>
        protected override void OnSelect(Float2 point)
        {
            if (this.IsPickingEnabled && this.EntityPickedCallback != null)
            {
                this.EntityPickedCallback(this, this.PickEntity(point));
            }
        }

        /// <summary>
        /// The re-pivot must happen before the snapshot, so the move handler builds on the new
        /// pivot and offset.
        /// </summary>
        protected override void OnPanning(Float2 point)
        {
            if (this.IsPickingEnabled)
            {
                this.PickCameraLocation(point);
            }

            this.previous = this.current;
        }

        /// <summary>
        /// Pan speed scales with Offset.Z. At 200 the factor is 0.2, so a delta of (10, -5) becomes
        /// (2, -1) and moves the pivot 2 along -right and 1 along -up from where the pan began.
        /// </summary>
        protected override void OnPanning(Float2 point, Float2 delta)
        {
            float factor = this.current.Offset.Z * 0.001f;
            delta.X *= factor;
            delta.Y *= factor;

            var right = this.cameraMatrix.Column1.XYZ;
            var up    = this.cameraMatrix.Column2.XYZ;

            this.current.Position   = this.previous.Position - right * delta.X + up * delta.Y;

            this.UpdateCamera();
        }

        protected override void OnRotating(Float2 point)
        {
            if (this.IsPickingEnabled)
            {
                this.PickCameraLocation(point);
            }

            this.previous = this.current;
        }

        /// <summary>
        /// With picking on, every delta unit is scaled by a flat 0.25. Otherwise the scale grows
        /// with Offset.Z capped at 30: a Z of 10 gives 0.15, and any Z of 30 or more gives 0.45.
        /// </summary>
        protected override void OnRotating(Float2 point, Float2 delta)
        {
            if (this.IsPickingEnabled)
            {
                delta.X *= 0.25f;
                delta.Y *= 0.25f;
            }
            else
            {
                delta.X *= Math.Min(this.current.Offset.Z, 30f) * 0.015f;
                delta.Y *= Math.Min(this.current.Offset.Z, 30f) * 0.015f;
            }

            // Pitch is clamped to the range -90 to +90; yaw is left unbounded.
            this.current.Pitch  = Angle.Max(-90, Angle.Min(this.previous.Pitch - delta.Y, +90));
            this.current.Yaw    = this.previous.Yaw - delta.X;

            this.UpdateCamera();
        }

        protected override void OnZooming(Float2 point)
        {
            if (this.IsPickingEnabled)
            {
                this.PickCameraLocation(point);
            }

            this.previous = this.current;
        }

        /// <summary>
        /// The delta divides the offsets taken at gesture start, so a delta above 1 brings the eye
        /// closer. A Z of 10 with delta 2 becomes 5, while 0.8 with delta 2 would give 0.4 and is
        /// raised to the 0.5 floor. X and Y shrink by the same ratio with no floor.
        /// </summary>
        protected override void OnZooming(Float2 point, float delta)
        {
            this.current.Offset.X = this.previous.Offset.X / delta;
            this.current.Offset.Y = this.previous.Offset.Y / delta;
            this.current.Offset.Z = Math.Max(0.5f, this.previous.Offset.Z / delta);
            
            this.UpdateCamera();
        }

        /// <summary>
        /// Runs as async void: the marker quad is built first, then the texture loads
        /// asynchronously. A redraw is requested after loading so the texture shows once it is
        /// ready. Any exception from opening or loading the file is caught and dropped.
        /// </summary>
        protected override async void Initialize()
        {
            base.Initialize();

            try
            {
                using (Stream stream = App.Current.OpenFile("originmarker.png"))
                {
                    // Quad of 4 vertices and 6 indices in the y = 0 plane, 40 units on a side and
                    // centred on the origin, with a texture coordinate at each corner. The last
                    // Index3 argument is the base index, the same argument the model upload uses
                    // to offset indices.
                    this.marker = new Geometry(
                        Attrib.Float3, Attrib.Float2);

                    this.marker.Begin(Construct.Triangles, 4, 6);
                    int halfSize = 20;
                    this.marker.Float3(-halfSize, 0, +halfSize);
                    this.marker.Float2(0, 0);
                    this.marker.Float3(+halfSize, 0, +halfSize);
                    this.marker.Float2(1, 0);
                    this.marker.Float3(+halfSize, 0, -halfSize);
                    this.marker.Float2(1, 1);
                    this.marker.Float3(-halfSize, 0, -halfSize);
                    this.marker.Float2(0, 1);
                    this.marker.Index3(0, 1, 2, 0);
                    this.marker.Index3(0, 2, 3, 0);
                    this.marker.End();

                    this.markerTexture = new Texture();
                    await this.markerTexture.Load(stream, Scaling.Linear, Mipmapping.None, Wrapping.None);
                    this.RequestRedraw();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every frame rebuilds the camera and projection matrices from current, with near and far
        /// planes at 0.1 and 1000. It also copies the clip planes before anything is drawn.
        /// </summary>
        protected override void Draw()
        {
			this.Fill(new RGBA(240), true);

            this.cameraMatrix = this.current.ToMatrix();
            this.projectionMatrix = Matrix.Projection(View.FrameWidth, View.FrameHeight, this.current.FieldOfView, this.current.ScaleFactor, 0.1f, 1000f);

            this.clipPlanes[0] = this.ClipPlane0;
            this.clipPlanes[1] = this.ClipPlane1;
            this.clipPlanes[2] = this.ClipPlane2;

            // The marker is drawn first, with blending and no depth test or write, so model
            // geometry drawn afterwards paints over it where the two overlap.
            if (this.marker != null)
            {
                this.markerProgram.SetUniform("Object", new Float4x4(1));
                this.markerProgram.SetUniform("Camera", Matrix.InvertAffine(this.cameraMatrix));
                this.markerProgram.SetUniform("Projection", this.projectionMatrix);
                this.markerProgram.SetUniform("Texture", this.markerTexture);
                this.markerProgram.Use(Blend.Alpha, Cull.None, Depth.None);
                this.marker.Draw();
            }

            // These uniforms are shared by all material groups; Color and Lighting are set per
            // group in Draw(group).
            this.program.SetUniform("Object", new Float4x4(1));
			this.program.SetUniform("Camera", Matrix.InvertAffine(this.cameraMatrix));
            this.program.SetUniform("Projection", this.projectionMatrix);
			this.program.SetUniform("ClipPlane", this.clipPlanes);

            // Opaque groups go first so they fill the depth buffer, and the second loop then
            // blends translucent groups over them. The second call to GetMaterialGroups is cheap
            // because the first call sets prepared.
            foreach (var i in this.GetMaterialGroups())
            {
                if (i.Key.Color.A == 255)
                {
                    this.Draw(i);
                }
            }

            foreach (var i in this.GetMaterialGroups())
            {
                if (i.Key.Color.A != 255)
                {
                    this.Draw(i);
                }
            }
        }

        /// <summary>
        /// Opaque materials draw without blending and with depth writes. Translucent ones blend and
        /// only test depth, so they do not block one another. Back faces are culled unless the
        /// material is double-sided.
        /// </summary>
        private void Draw(IGrouping<Material, Geometry> group)
            {
                Material material = group.Key;

                bool opaque = material.Color.A == 255;

                this.program.SetUniform("Color", material.Color);
                this.program.SetUniform("Lighting", material.EnableLighting);
                this.program.Use(opaque ? Blend.None : Blend.Alpha, material.DoubleSided ? Cull.None : Cull.BackFaces, opaque ? Depth.Test | Depth.Write : Depth.Test);

                foreach (Geometry buffer in group)
                {
                    buffer.Draw();
                }
            }

        /// <summary>
        /// A non-null model resets the camera to orbit the centre of its bounding box from twice
        /// its radius, looking down at 45 degrees; a null model keeps the current camera. In either
        /// case, entity states are cleared and the buffers are marked for rebuild.
        /// </summary>
        private void OnModelChanged(Model model)
        {
            if (model != null)
            {
                Float3 center = model.BoundingBox.Center;
                float radius = model.BoundingBox.Radius;

                // Example: a bounding box centred at (5, 0, 0) with radius 10 gives Position (5,
                // 0, 0) and Offset (0, 0, 20).
                this.current = new Camera
                {
                    Position = center,
                    Offset = new Float3(0, 0, radius * 2),
                    Pitch = -45,
                    Yaw = 0,
                    FieldOfView = 60,
                    ScaleFactor = 1,
                };

                this.UpdateCamera();
            }

            if (this.EntityStates != null)
            {
                this.EntityStates.Clear();
            }

            this.prepared = false;
            this.RequestRedraw();
        }

        /// <summary>
        /// Moving the handler from the old collection to the new one means that only changes in the
        /// bound collection trigger rebuilds.
        /// </summary>
        private void OnEntityStatesChanged(EntityStates oldValue, EntityStates newValue)
        {
            if (oldValue != null)
            {
                oldValue.EntityStatesChanged -= this.OnEntityStateChanged;
            }

            if (newValue != null)
            {
                newValue.EntityStatesChanged += this.OnEntityStateChanged;
            }

            this.prepared = false;
            this.RequestRedraw();
        }

        /// <summary>
        /// Materials depend on entity state, so any state change regroups all geometry on the next
        /// draw.
        /// </summary>
        private void OnEntityStateChanged(object sender, EventArgs e)
        {
            this.prepared = false;
            this.RequestRedraw();
        }

        /// <summary>
        /// Adopts a camera set from outside, including the value written back by UpdateCamera.
        /// </summary>
        private void OnCameraChanged()
        {
            this.current = this.Camera;
            this.RequestRedraw();
        }

        /// <summary>
        /// SetCurrentValue changes the value without replacing a binding on Camera, so a two-way
        /// binding keeps working after gestures.
        /// </summary>
        private void UpdateCamera()
        {
            this.SetCurrentValue(CameraProperty, this.current);
            this.RequestRedraw();
        }

        /// <summary>
        /// Candidates are geometries that have an entity, whose bounding box the ray hits and that
        /// pass the filter. They are sorted by distance to the box, and the first one whose exact
        /// test against the geometry and the clip planes also hits is returned. The order follows
        /// box distance, not exact hit distance.
        /// </summary>
        private Entity PickEntity(Float2 point)
        {
            if (this.Model != null)
            {
                var filter = this.EntityPickingCallback;

                Ray ray = this.GetRayFromCameraToViewPoint(point);

                return
                    (
                        from geometry in this.Model.Geometries
                        where geometry.Entity != null
                        let x = new
                        {
                            geometry = geometry,
                            distance = ray.Intersects(geometry.BoundingBox)
                        }
                        where x.distance.HasValue
                        where filter == null || filter(this, x.geometry.Entity)
                        orderby x.distance
                        where ray.Intersects(x.geometry, this.clipPlanes).HasValue
                        select x.geometry.Entity
                    ).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Uses the same ordering as PickEntity but covers all geometries, so the filter can also
        /// receive a null entity. It returns the point on the ray at the first exact hit distance,
        /// or null.
        /// </summary>
        private Float3? PickGeometry(Float2 point)
        {
            if (this.Model != null)
            {
                var filter = this.EntityPickingCallback;

                Ray ray = this.GetRayFromCameraToViewPoint(point);

                return
                    (
                        from geometry in this.Model.Geometries
                        let x = new
                        {
                            geometry = geometry,
                            distance = ray.Intersects(geometry.BoundingBox)
                        }
                        where x.distance.HasValue
                        where filter == null || filter(this, x.geometry.Entity)
                        orderby x.distance
                        let y = new
                        {
                            x.geometry,
                            hitDistance = ray.Intersects(x.geometry, this.clipPlanes)
                        }
                        where y.hitDistance.HasValue
                        select (Float3?)(ray * y.hitDistance)
                    ).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// On a hit, the pivot moves to the picked point and Offset becomes the eye-minus-pick
        /// vector measured along the camera's right, up and forward axes; later rotation and zoom
        /// then centre on that point. Without a hit, the sideways offset is folded into Position
        /// and cleared, leaving only the Z distance.
        /// </summary>
        private void PickCameraLocation(Float2 point)
        {
            Float3? pick = this.PickGeometry(point);

            var right = this.cameraMatrix.Column1.XYZ;
            var up    = this.cameraMatrix.Column2.XYZ;

            if (pick != null)
            {
                var forward = this.cameraMatrix.Column3.XYZ;
                // differ runs from the eye, Column4, to the picked point; negating its projections
                // onto the camera axes gives the offset from pivot to eye.
                var differ = pick.Value - this.cameraMatrix.Column4.XYZ;

                this.current.Position   = pick.Value;
                this.current.Offset.X   = -Vector.Dot(right, differ);
                this.current.Offset.Y   = -Vector.Dot(up, differ);
                this.current.Offset.Z   = -Vector.Dot(forward, differ);
            }
            else
            {
                var delta =
                    right * this.current.Offset.X +
                    up    * this.current.Offset.Y;

                this.current.Position = this.current.Position + delta;
                this.current.Offset.X = 0;
                this.current.Offset.Y = 0;
            }

            this.UpdateCamera();
        }

        /// <summary>
        /// Converts the view point to normalized device coordinates with y flipped: on an 800 by
        /// 600 frame, (400, 0) maps to (0, 1). Unprojecting at z = -1 gives a camera-space
        /// direction. The camera matrix rotates that direction into world space with w = 0, so its
        /// translation is ignored, and the ray starts at the eye.
        /// </summary>
        private Ray GetRayFromCameraToViewPoint(Float2 point)
        {
            float width     = View.FrameWidth;
            float height    = View.FrameHeight;

            Float4 p1 = new Float4(2 * point.X / width - 1, 1 - 2 * point.Y / height, -1, 1);
            Float4 p2 = Matrix.Transform(Matrix.Invert(this.projectionMatrix), p1);
            Float4 p3 = Matrix.Transform(this.cameraMatrix, new Float4(p2.X, p2.Y, -1, 0));

            return new Ray
            {
                Origin = this.cameraMatrix.Column4.XYZ,
                Direction = Vector.Normalize(p3.XYZ)
            };
        }

        /// <summary>
        /// Rebuilds only when prepared is false: old GPU buffers are disposed, geometries are
        /// regrouped by the material GetMaterial picks for them, and each group is uploaded.
        /// ToArray makes the lazy Upload run now, so each buffer is created once.
        /// </summary>
        private IEnumerable<IGrouping<Material, Geometry>> GetMaterialGroups()
        {
            if (!this.prepared)
            {
				foreach (var group in this.materialGroups)
				{
					foreach (Geometry geometry in group)
					{
						geometry.Dispose();
					}
				}

				this.materialGroups.Clear();

                if (this.Model != null)
                {
                    foreach (var x in this.Model.Geometries.GroupBy(this.GetMaterial))
                    {
                        this.materialGroups.Add(new Grouping<Material, Geometry>(x.Key, this.Upload(x).ToArray()));
                    }
                }

                this.prepared = true;
            }

            return this.materialGroups;
        }

        /// <summary>
        /// Packs geometries into buffers while keeping each buffer's point count within 65535, the
        /// ushort maximum. With parts of 40000, 30000 and 20000 points, adding the second part
        /// would bring the total to 70000. So the first part is flushed alone, and the next two
        /// share a buffer of 50000 points.
        /// </summary>
        private IEnumerable<Geometry> Upload(IEnumerable<ModelGeometry> geometries)
        {
             int points = 0;
                int faces = 0;

                var geoms = new List<ModelGeometry>();

                foreach (ModelGeometry geometry in geometries)
                {
                    // The check runs before the part is added, so the current batch is flushed
                    // whenever the next part would not fit.
                    if (points + geometry.Points.Count > ushort.MaxValue)
                    {
						yield return this.Upload(geoms, points, faces);
                        geoms.Clear();

                        points = 0;
                        faces = 0;
                    }

                    geoms.Add(geometry);
                    points += geometry.Points.Count;
                    faces += geometry.Faces.Count;
                }

				// Flushes the last batch; the counters reset above keep the Begin sizes of each
				// batch exact.
				yield return this.Upload(geoms, points, faces);
        }

        /// <summary>
        /// Interleaves each point with its normal and rebases face indices by the number of points
        /// already written. After a part of 100 points, the next part's face (0, 1, 2) is written
        /// as (100, 101, 102). Each part needs at least as many normals as points.
        /// </summary>
        private Geometry Upload(IEnumerable<ModelGeometry> geometries, int points, int faces)
        {
            var geometry = new Geometry(
                Attrib.Float3,
                Attrib.Float3);

            geometry.Begin(Construct.Triangles, points, faces * 3);

            int index = 0;

            foreach (var part in geometries)
            {
                for (int i = 0; i < part.Points.Count; i++)
                {
                    geometry.Float3(part.Points[i]);
                    geometry.Float3(part.Normals[i]);
                }

                for (int i = 0; i < part.Faces.Count; i++)
                {
                    geometry.Index3(part.Faces[i], index);
                }

                index += part.Points.Count;
            }

            geometry.End();

            return geometry;
        }

        /// <summary>
        /// The entity's state decides the material when both the state collection and the entity
        /// exist. Normal, or any state without a case, keeps the geometry's own material and falls
        /// back to DefaultMaterial when it has none.
        /// </summary>
        private Material GetMaterial(ModelGeometry geometry)
        {
            EntityState state = EntityState.Normal;

            if (this.EntityStates != null && geometry.Entity != null)
            {
                state = this.EntityStates[geometry.Entity];
            }

            switch (state)
            {
                case EntityState.Selected:
                    return SelectedMaterial;

                case EntityState.Grayed:
                    return GrayedMaterial;

                case EntityState.Ghosted:
                    return GhostedMaterial;

                default:
                    return geometry.Material ?? DefaultMaterial;
            }
        }
    }
}
