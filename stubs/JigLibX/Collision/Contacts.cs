// Stand-in for JigLibX (JigLibX.Collision): finding and resolving contacts between a moving skin and a static one.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Physics;

namespace JigLibX.Collision
{
    /// <summary>
    /// Contact detection by probes (box corners swept over the step, sphere centres with radius) and
    /// resolution by impulses at the contact points followed by pushing the body out of penetration.
    /// </summary>
    internal static class Contacts
    {
        /// <summary>
        /// Gap left between a pushed-out body and the surface. A body at rest therefore touches again only
        /// every few steps, so a controller that reacts to contacts still gets steps without one.
        /// </summary>
        private const float Margin = 0.05f;

        /// <summary>One touching point: world position, outward normal, depth and combined material.</summary>
        private struct Contact
        {
            internal Vector3 Point;
            internal Vector3 Normal;
            internal float Depth;
            internal float Elasticity;
            internal float Roughness;
        }

        internal static void Collide(CollisionSkin mover, CollisionSkin other, int iterations)
        {
            Body body = mover.Owner;
            List<Contact> contacts = new List<Contact>();
            for (int i = 0; i < mover.Primitives.Count; i++)
            {
                float radius;
                foreach (Vector3 probe in mover.Primitives[i].GetProbes(out radius))
                {
                    Vector3 oldWorld = body.OldPosition + Vector3.TransformNormal(probe, body.OldOrientation);
                    Vector3 newWorld = body.Position + Vector3.TransformNormal(probe, body.Orientation);
                    Vector3 oldLocal = other.ToLocal(oldWorld);
                    Vector3 newLocal = other.ToLocal(newWorld);
                    for (int j = 0; j < other.Primitives.Count; j++)
                    {
                        Vector3 normal;
                        float depth;
                        if (other.Primitives[j].ProbeContact(oldLocal, newLocal, radius, out normal, out depth))
                        {
                            Contact contact;
                            contact.Normal = other.ToWorldDirection(normal);
                            contact.Point = newWorld - contact.Normal * radius;
                            contact.Depth = depth;
                            contact.Elasticity = (mover.Materials[i].Elasticity + other.Materials[j].Elasticity) / 2f;
                            contact.Roughness = (mover.Materials[i].DynamicRoughness + other.Materials[j].DynamicRoughness) / 2f;
                            contacts.Add(contact);
                        }
                    }
                }
            }
            if (contacts.Count == 0)
            {
                return;
            }
            // Both skins hear of the contact before it is recorded; either may drop it.
            Vector3 position = body.Position;
            bool keep = mover.RaiseCallback(other);
            keep &= other.RaiseCallback(mover);
            if (!keep)
            {
                return;
            }
            CollisionInfo info = new CollisionInfo(mover, other);
            mover.Collisions.Add(info);
            other.Collisions.Add(info);
            // A callback that moved or stopped the body (a reset after a crash) has made the contacts stale.
            if (body.Moves && body.Position == position)
            {
                Resolve(body, contacts, iterations);
            }
        }

        private static void Resolve(Body body, List<Contact> contacts, int iterations)
        {
            // Impulses along the normals, accumulated per contact and kept non-negative over the passes
            // (so a later pass may take back part of an earlier one), until no point moves into the surface.
            int count = contacts.Count;
            float[] total = new float[count];
            float[] target = new float[count];
            for (int i = 0; i < count; i++)
            {
                Contact c = contacts[i];
                float approach = Vector3.Dot(body.VelocityAt(c.Point - body.Position), c.Normal);
                target[i] = approach < 0f ? -c.Elasticity * approach : 0f;
            }
            for (int pass = 0; pass < iterations; pass++)
            {
                for (int i = 0; i < count; i++)
                {
                    Contact c = contacts[i];
                    Vector3 r = c.Point - body.Position;
                    float approach = Vector3.Dot(body.VelocityAt(r), c.Normal);
                    float sum = System.Math.Max(total[i] + (target[i] - approach) / body.ImpulseResponse(r, c.Normal), 0f);
                    body.ApplyImpulseAt(c.Normal * (sum - total[i]), r);
                    total[i] = sum;
                }
            }
            for (int i = 0; i < count; i++)
            {
                Contact c = contacts[i];
                if (c.Roughness > 0f)
                {
                    // Friction: slows the sliding at the point by at most roughness times its normal impulse.
                    Vector3 r = c.Point - body.Position;
                    Vector3 slide = body.VelocityAt(r);
                    slide -= c.Normal * Vector3.Dot(slide, c.Normal);
                    float speed = slide.Length();
                    if (speed > 1e-6f)
                    {
                        Vector3 t = slide / speed;
                        float jt = System.Math.Min(c.Roughness * total[i], speed / body.ImpulseResponse(r, t));
                        body.ApplyImpulseAt(-t * jt, r);
                    }
                }
            }
            Vector3 push = Vector3.Zero;
            foreach (Contact c in contacts)
            {
                float remaining = c.Depth + Margin - Vector3.Dot(push, c.Normal);
                if (remaining > 0f)
                {
                    push += c.Normal * remaining;
                }
            }
            body.Position += push;
        }
    }
}
