// Stand-in for Unity's engine, not Unity itself: boxes, gravity and contacts, and the sound and canvas switches.
using System.Collections.Generic;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private const float gravity = 9.81f;

        public Vector3 velocity;

        private HashSet<Collider> contacts = new HashSet<Collider>();

        /// <summary>
        /// Falls for a frame, then is pushed out of every box it overlaps; a contact that begins
        /// calls OnCollisionEnter on both objects.
        /// </summary>
        internal void Step(float deltaTime, List<Collider> colliders)
        {
            velocity.y -= gravity * deltaTime;
            transform.position = transform.position + velocity * deltaTime;
            var own = GetComponent<Collider>();
            var touching = new HashSet<Collider>();
            foreach (var other in colliders)
            {
                if (other.gameObject == gameObject || !own.Overlap(other, out int axis, out float push))
                {
                    continue;
                }
                var normal = new Vector3();
                normal[axis] = System.Math.Sign(push);
                var position = transform.position;
                position[axis] += push;
                transform.position = position;
                // The velocity into the box stops; resting on top, friction stops the sliding too.
                if (velocity[axis] * push < 0)
                {
                    velocity[axis] = 0;
                }
                if (normal.y > 0)
                {
                    velocity = new Vector3(0, velocity.y, 0);
                }
                touching.Add(other);
                if (!contacts.Contains(other))
                {
                    Engine.Send(gameObject, "OnCollisionEnter", new Collision(other, normal));
                    Engine.Send(other.gameObject, "OnCollisionEnter", new Collision(own, normal * -1));
                }
            }
            contacts = touching;
        }
    }

    /// <summary>
    /// A box collider: a box of size around center, in the transform's space.
    /// </summary>
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        private void Bounds(out Vector3 min, out Vector3 max)
        {
            var t = transform;
            var scale = t.localScale.numerics;
            var middle = t.position.numerics + Numerics.Vector3.Transform(center.numerics * scale, t.rotation);
            var half = size.numerics * scale / 2;
            var extent = Numerics.Vector3.Abs(Numerics.Vector3.Transform(new Numerics.Vector3(half.X, 0, 0), t.rotation))
                + Numerics.Vector3.Abs(Numerics.Vector3.Transform(new Numerics.Vector3(0, half.Y, 0), t.rotation))
                + Numerics.Vector3.Abs(Numerics.Vector3.Transform(new Numerics.Vector3(0, 0, half.Z), t.rotation));
            min = new Vector3(middle - extent);
            max = new Vector3(middle + extent);
        }

        /// <summary>
        /// Where the boxes overlap: the axis along which they overlap least, and how far this box
        /// must move along it to come out.
        /// </summary>
        internal bool Overlap(Collider other, out int axis, out float push)
        {
            Bounds(out var min, out var max);
            other.Bounds(out var otherMin, out var otherMax);
            axis = 0;
            push = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float depth = System.Math.Min(max[i] - otherMin[i], otherMax[i] - min[i]);
                if (depth <= 0)
                {
                    return false;
                }
                if (depth < System.Math.Abs(push))
                {
                    axis = i;
                    push = min[i] + max[i] < otherMin[i] + otherMax[i] ? -depth : depth;
                }
            }
            return true;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public struct ContactPoint
    {
        /// <summary>
        /// Points from the other collider toward the one that receives the collision.
        /// </summary>
        public Vector3 normal;
    }

    public class Collision
    {
        public readonly Collider collider;
        public readonly ContactPoint[] contacts;

        internal Collision(Collider collider, Vector3 normal)
        {
            this.collider = collider;
            contacts = new[] { new ContactPoint { normal = normal } };
        }

        public GameObject gameObject => collider.gameObject;
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
    }

    public class Canvas : Behaviour
    {
    }
}
