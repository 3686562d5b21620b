// Stand-in for the engine's (Unity's) Transform and RectTransform: the hierarchy, and real
// position, rotation and scale math through the parents. Every transform is a RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Matrix3 localRotationValue = Matrix3.Identity;
        Vector3 localScaleValue = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value); }

        public Transform root => parentValue == null ? this : parentValue.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent)
        {
            if (newParent == parentValue) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            var worldPos = position;
            var worldRot = WorldRotation();
            var worldScale = LossyScale();
            if (parentValue != null) parentValue.children.Remove(this);
            else Engine.roots.Remove(go);
            parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (go.live) Engine.roots.Add(go);
            var parentRot = newParent == null ? Matrix3.Identity : newParent.WorldRotation();
            localRotationValue = parentRot.Transposed() * worldRot;
            var parentScale = newParent == null ? Vector3.one : newParent.LossyScale();
            localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            position = worldPos;
            Engine.ActivationChanged(go, was);
        }

        static float Divide(float a, float b) => b == 0 ? a : a / b;

        public void SetAsFirstSibling() => MoveSibling(0);

        public void SetAsLastSibling() => MoveSibling(int.MaxValue);

        void MoveSibling(int index)
        {
            // A root object keeps its place here, where Unity reorders it among the scene's root
            // objects.
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Min(index, parentValue.children.Count), this);
        }

        /// <summary>
        /// A relative path of child names, finding inactive children too; a path that starts with
        /// "/" is looked up from the scene's roots.
        /// </summary>
        public Transform Find(string path)
        {
            if (path.StartsWith("/")) return Engine.FindPath(path);
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }

        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 localEulerAngles { get => localRotationValue.ToEuler(); set => localRotationValue = Matrix3.FromEuler(value); }

        public Vector3 eulerAngles
        {
            get => WorldRotation().ToEuler();
            set
            {
                var parentRot = parentValue == null ? Matrix3.Identity : parentValue.WorldRotation();
                localRotationValue = parentRot.Transposed() * Matrix3.FromEuler(value);
            }
        }

        public Vector3 position
        {
            get => TransformPoint(Vector3.zero);
            set => localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        internal Matrix3 WorldRotation() => parentValue == null ? localRotationValue : parentValue.WorldRotation() * localRotationValue;

        Vector3 LossyScale()
        {
            var s = localScaleValue;
            return parentValue == null ? s : Vector3.Scale(parentValue.LossyScale(), s);
        }

        /// <summary>World = linear * local + offset, composed through the parents.</summary>
        void WorldMatrix(out Matrix3 linear, out Vector3d offset)
        {
            var local = localRotationValue * Matrix3.Scale(localScaleValue);
            if (parentValue == null)
            {
                linear = local;
                offset = new Vector3d(localPositionValue);
                return;
            }
            parentValue.WorldMatrix(out var parentLinear, out var parentOffset);
            linear = parentLinear * local;
            offset = parentLinear * new Vector3d(localPositionValue) + parentOffset;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            WorldMatrix(out var linear, out var offset);
            return (linear * new Vector3d(point) + offset).ToVector3();
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            WorldMatrix(out var linear, out _);
            return (linear * new Vector3d(vector)).ToVector3();
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            WorldMatrix(out var linear, out var offset);
            var relative = new Vector3d(point) - offset;
            var inverse = linear.Inverse();
            return (inverse == null ? relative : inverse.Value * relative).ToVector3();
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var rotation = Matrix3.AxisAngle(axis, angle);
            var pivot = new Vector3d(point);
            position = (rotation * (new Vector3d(position) - pivot) + pivot).ToVector3();
            var parentRot = parentValue == null ? Matrix3.Identity : parentValue.WorldRotation();
            localRotationValue = parentRot.Transposed() * (rotation * WorldRotation());
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            // Copies x and y into the local position whatever the anchors are, where Unity
            // measures anchoredPosition from the anchor reference point to the pivot.
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>Centred on the pivot (0.5, 0.5).</summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>The canvas is screen space: a screen point is a world point.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // Ignores the camera and the rectangle's rotation and always succeeds, where Unity
            // casts a ray through the camera onto the rectangle's plane and returns false when it
            // misses.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    public class Camera : Behaviour { }

    internal struct Vector3d
    {
        public double x, y, z;

        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

        public Vector3d(Vector3 v) : this(v.x, v.y, v.z) { }

        public Vector3 ToVector3() => new Vector3((float)x, (float)y, (float)z);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    /// <summary>A 3x3 matrix in doubles, for rotations and scales.</summary>
    internal struct Matrix3
    {
        readonly double[] m;

        Matrix3(double[] m) { this.m = m; }

        public static Matrix3 Identity => new Matrix3(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });

        double this[int r, int c] => m[r * 3 + c];

        public static Matrix3 Scale(Vector3 s) => new Matrix3(new double[] { s.x, 0, 0, 0, s.y, 0, 0, 0, s.z });

        public static Matrix3 operator *(Matrix3 a, Matrix3 b)
        {
            var r = new double[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    r[i * 3 + j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j];
            return new Matrix3(r);
        }

        public static Vector3d operator *(Matrix3 a, Vector3d v) => new Vector3d(
            a[0, 0] * v.x + a[0, 1] * v.y + a[0, 2] * v.z,
            a[1, 0] * v.x + a[1, 1] * v.y + a[1, 2] * v.z,
            a[2, 0] * v.x + a[2, 1] * v.y + a[2, 2] * v.z);

        public Matrix3 Transposed() => new Matrix3(new[] { m[0], m[3], m[6], m[1], m[4], m[7], m[2], m[5], m[8] });

        public Matrix3? Inverse()
        {
            double det = this[0, 0] * (this[1, 1] * this[2, 2] - this[1, 2] * this[2, 1])
                       - this[0, 1] * (this[1, 0] * this[2, 2] - this[1, 2] * this[2, 0])
                       + this[0, 2] * (this[1, 0] * this[2, 1] - this[1, 1] * this[2, 0]);
            if (Math.Abs(det) < 1e-12) return null;
            var r = new double[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    int r1 = (j + 1) % 3, r2 = (j + 2) % 3, c1 = (i + 1) % 3, c2 = (i + 2) % 3;
                    r[i * 3 + j] = (this[r1, c1] * this[r2, c2] - this[r1, c2] * this[r2, c1]) / det;
                }
            return new Matrix3(r);
        }

        /// <summary>The engine's order: z first, then x, then y (R = Ry * Rx * Rz).</summary>
        public static Matrix3 FromEuler(Vector3 e)
        {
            double x = e.x * Math.PI / 180, y = e.y * Math.PI / 180, z = e.z * Math.PI / 180;
            var rx = new Matrix3(new[] { 1, 0, 0, 0, Math.Cos(x), -Math.Sin(x), 0, Math.Sin(x), Math.Cos(x) });
            var ry = new Matrix3(new[] { Math.Cos(y), 0, Math.Sin(y), 0, 1, 0, -Math.Sin(y), 0, Math.Cos(y) });
            var rz = new Matrix3(new[] { Math.Cos(z), -Math.Sin(z), 0, Math.Sin(z), Math.Cos(z), 0, 0, 0, 1 });
            return ry * rx * rz;
        }

        /// <summary>Angles read back in 0..360.</summary>
        public Vector3 ToEuler()
        {
            double x = Math.Asin(Math.Clamp(-this[1, 2], -1, 1));
            double y, z;
            if (Math.Abs(Math.Cos(x)) > 1e-6)
            {
                y = Math.Atan2(this[0, 2], this[2, 2]);
                z = Math.Atan2(this[1, 0], this[1, 1]);
            }
            else
            {
                y = Math.Atan2(-this[2, 0], this[0, 0]);
                z = 0;
            }
            return new Vector3(Degrees(x), Degrees(y), Degrees(z));
        }

        static float Degrees(double radians)
        {
            double d = Math.Round(radians * 180 / Math.PI, 4) % 360;
            return (float)(d < 0 ? d + 360 : d);
        }

        public static Matrix3 AxisAngle(Vector3 axis, float degrees)
        {
            var n = axis.normalized;
            double a = degrees * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a), t = 1 - c;
            return new Matrix3(new[]
            {
                t * n.x * n.x + c, t * n.x * n.y - s * n.z, t * n.x * n.z + s * n.y,
                t * n.x * n.y + s * n.z, t * n.y * n.y + c, t * n.y * n.z - s * n.x,
                t * n.x * n.z - s * n.y, t * n.y * n.z + s * n.x, t * n.z * n.z + c,
            });
        }
    }
}
