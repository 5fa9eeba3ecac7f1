/*
 * Offers static debug-drawing entry points for lines, rays, cubes and spheres, plus a per-frame
 * DebugDrawTick, each marked with Conditional attributes for DRAW_DEBUG and DEBUG. Private drawer
 * structs hold the geometry of one shape and share the IDrawable contract, which passes each
 * drawer a Material. The global Enabled switch and the game's time scale together decide
 * ShouldStopDrawing.
 */
using DesignByContract;
using System.Diagnostics;
using UnityEngine;

namespace CustomClasses.Debugging
{
    internal static class DebugDraw
    {
        /// <summary>
        /// True when drawing should halt because the game is paused or the Enabled switch is off,
        /// so with Enabled at its default of false it is true even while time runs.
        /// </summary>
        private static bool ShouldStopDrawing => IsGamePaused || !Enabled;
        /// <summary>
        /// Paused means TimeC.timeScale is at or below float.Epsilon, so a scale of exactly 0
        /// counts as paused and a slow-motion scale such as 0.1 does not.
        /// </summary>
        private static bool IsGamePaused => TimeC.timeScale <= float.Epsilon;

        /// <summary>
        /// Public mutable switch, off by default, that any code may flip at runtime.
        /// </summary>
        public static bool Enabled = false;

        /// <summary>
        /// With several Conditional attributes, a call is kept when either symbol is defined where
        /// it is called. When neither is defined, the call and the evaluation of its arguments are
        /// both removed.
        /// </summary>
        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DrawLine(Vector3 start, Vector3 end, float lifeTime = 0.0f)
        {

        }

        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float lifeTime = 0.0f)
        {

        }

        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DrawRay(Vector3 start, Vector3 direction, float lifeTime = 0.0f)
        {

        }

        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float lifeTime = 0.0f)
        {

        }

        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DrawCube(Vector3 position, Vector3 rotation, Color color, float lifeTime = 0.0f)
        {

        }

        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DrawCube(Vector3 position, Vector3 rotation, Vector3 scale, Color color, float lifeTime = 0.0f)
        {

        }

        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DrawSphere(Vector3 position, float radius, Color color, float lifeTime = 0.0f)
        {

        }

        [Conditional("DRAW_DEBUG")]
        [Conditional("DEBUG")]
        public static void DebugDrawTick(float deltaSec)
        {

        }

        private static Material GetMaterialForColor(Color color)
        {
            return null;
        }

        private struct LineDrawer : IDrawable
        {
            private Vector3 start;
            private Vector3 end;

            public LineDrawer(Vector3 start, Vector3 end)
            {
                this.start = start;
                this.end = end;
            }

            public void Draw(Material material)
            {

            }
        }

        private struct CubeDrawer : IDrawable
        {
            private Vector3 position;
            private Vector3 rotation;
            private Vector3 scale;

            public CubeDrawer(Vector3 position, Vector3 rotation, Vector3 scale)
            {
                this.position = position;
                this.rotation = rotation;
                this.scale = scale;
            }

            public void Draw(Material material)
            {

            }
        }

        private struct SphereDrawer : IDrawable
        {
            private Vector3 position;
            private float diameter;

            /// <summary>
            /// Stores the diameter rather than the radius, so a radius of 0.5 is kept as 1.
            /// </summary>
            public SphereDrawer(Vector3 position, float radius)
            {
                this.position = position;
                this.diameter = radius * 2f;
            }

            public void Draw(Material material)
            {

            }
        }

        private interface IDrawable
        {
            void Draw(Material material);
        }
    }
}
